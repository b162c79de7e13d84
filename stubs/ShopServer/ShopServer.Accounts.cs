// The replacement shop server (see ShopServer.cs): sessions, users, password reset by SMS code, address book,
// notification settings, questions on products, social sign-in and sharing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Veltenex.Client.Common.Logic.Services.Communication.Protocol;

namespace Veltenex.Stubs.Shop
{
	public sealed partial class ShopServer
	{
		/// <summary>
		/// Handles account calls in memory. Each session has a random key and belongs to a user or,
		/// when anonymous, to a device id. The session's owner string keys its address book,
		/// notification settings and product questions. Password reset prints a four-digit code as
		/// an SMS and exchanges that code for a session and a one-time token, which sets the new
		/// password. Social sign-in hands out one-time tokens through a redirect page.
		/// </summary>
		static readonly TimeSpan ResetCodeLifetime = TimeSpan.FromMinutes(10);
		static readonly TimeSpan ResetCodeInterval = TimeSpan.FromSeconds(30);
		static readonly TimeSpan ResetTokenLifetime = TimeSpan.FromMinutes(15);
		const int MinPasswordLength = 6;

		sealed class SessionState
		{
			public string Key, DeviceId;
			public SeedUser User;

			/// <summary>Whose orders and addresses: the user's, or the device's for an anonymous session.</summary>
			public string Owner
			{
				get { return User != null ? "user:" + User.Id : "device:" + (DeviceId ?? Key); }
			}
		}

		sealed class Pending
		{
			public SeedUser User;
			public int Code;
			public DateTime Issued, Expires;
		}

		readonly Dictionary<string, SessionState> _sessions = new Dictionary<string, SessionState>();
		readonly Dictionary<string, Pending> _resetCodes = new Dictionary<string, Pending>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, Pending> _resetTokens = new Dictionary<string, Pending>();
		readonly Dictionary<string, SeedUser> _socialTokens = new Dictionary<string, SeedUser>();
		readonly Dictionary<string, List<LooseAddress>> _addressBooks = new Dictionary<string, List<LooseAddress>>();
		readonly Random _random = new Random();
		int _lastUserId, _lastAddressId;

		SessionState FindSession(string key)
		{
			SessionState session;
			return key != null && _sessions.TryGetValue(key, out session) ? session : null;
		}

		Session NewSession(Call c, SeedUser user)
		{
			var session = new SessionState {
				Key = Guid.NewGuid().ToString("N"), User = user,
				DeviceId = user == null ? c.Arg<string>("DeviceId") : c.Session?.DeviceId
			};
			_sessions[session.Key] = session;
			return new Session { SessionKey = session.Key };
		}

		static bool IsEmail(string text)
		{
			return text != null && Regex.IsMatch(text, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
		}

		static bool IsPhone(string text)
		{
			var digits = Regex.Replace(text ?? "", @"\D", "");
			return digits.Length == 11 && (digits[0] == '7' || digits[0] == '8');
		}

		SeedUser FindUser(string email)
		{
			return _seed.Users.Find(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
		}

		SeedUser UserByEmail(Call c)
		{
			var email = c.Arg<string>("Email");
			if (!IsEmail(email))
				throw new ShopError("InvalidEmail");
			return FindUser(email) ?? throw new ShopError("UnknownEmail");
		}

		SeedUser LoggedInUser(Call c)
		{
			return c.Session.User ?? throw new ShopError("AccessDenied");
		}

		object GetSessionForDevice(Call c)
		{
			return NewSession(c, null);
		}

		object GetSessionForUser(Call c)
		{
			var email = c.Arg<string>("Email");
			if (!IsEmail(email))
				throw new ShopError("InvalidEmail");
			var user = FindUser(email);
			if (user == null || user.Password != c.Arg<string>("Password"))
				throw new ShopError("InvalidCredentials");
			return NewSession(c, user);
		}

		object DropSession(Call c)
		{
			_sessions.Remove(c.Session.Key);
			return null;
		}

		object RegisterUser(Call c)
		{
			string email = c.Arg<string>("Email"), password = c.Arg<string>("Password");
			if (!IsEmail(email))
				throw new ShopError("InvalidEmail");
			if (password == null || password.Length < MinPasswordLength)
				throw new ShopError("InvalidPassword");
			if (FindUser(email) != null)
				throw new ShopError("AlreadyRegistered");
			var user = new SeedUser { Id = ++_lastUserId, Email = email, Password = password, DisplayName = email.Split('@')[0] };
			_seed.Users.Add(user);
			_addressBooks["user:" + user.Id] = user.Addresses;
			return NewSession(c, user);
		}

		object GetUserInfo(Call c)
		{
			var user = c.Session.User;
			return user == null ? null : new UserInfo {
				Id = user.Id, Email = user.Email, FirstName = user.FirstName, MiddleName = user.MiddleName,
				LastName = user.LastName, DisplayName = user.DisplayName, PhoneNumber = user.PhoneNumber
			};
		}

		// A null field stays as it is.
		object SetUserInfo(Call c)
		{
			var user = LoggedInUser(c);
			string email = c.Arg<string>("Email"), phone = c.Arg<string>("PhoneNumber");
			if (email != null && !IsEmail(email))
				throw new ShopError("InvalidEmail");
			if (email != null && FindUser(email) != null && FindUser(email) != user)
				throw new ShopError("AlreadyRegistered");
			if (phone != null && !IsPhone(phone))
				throw new ShopError("InvalidPhoneNumber");
			user.Email = email ?? user.Email;
			user.PhoneNumber = phone ?? user.PhoneNumber;
			user.FirstName = c.Arg<string>("FirstName") ?? user.FirstName;
			user.MiddleName = c.Arg<string>("MiddleName") ?? user.MiddleName;
			user.LastName = c.Arg<string>("LastName") ?? user.LastName;
			user.DisplayName = c.Arg<string>("DisplayName") ?? user.DisplayName;
			return null;
		}

		// The SMS that the user would receive is printed on the server's console.
		object InitiatePasswordResetByPhone(Call c)
		{
			var user = UserByEmail(c);
			if (string.IsNullOrWhiteSpace(user.PhoneNumber))
				throw new ShopError("NoPhoneFound");
			if (!IsPhone(user.PhoneNumber))
				throw new ShopError("UnsupportedPhoneNumber");
			Pending previous;
			if (_resetCodes.TryGetValue(user.Email, out previous) && DateTime.Now - previous.Issued < ResetCodeInterval)
				throw new ShopError("TooManyRequests");
			var pending = new Pending { User = user, Code = _random.Next(1000, 10000), Issued = DateTime.Now, Expires = DateTime.Now + ResetCodeLifetime };
			_resetCodes[user.Email] = pending;
			Print("[sms] " + user.PhoneNumber + ": Код для восстановления пароля: " + pending.Code);
			return null;
		}

		object LoginWithPasswordResetCode(Call c)
		{
			var user = UserByEmail(c);
			Pending pending;
			if (!_resetCodes.TryGetValue(user.Email, out pending) || pending.Code != c.Arg<int>("Code") || pending.Expires < DateTime.Now)
				throw new ShopError("InvalidCode");
			_resetCodes.Remove(user.Email);
			var token = Guid.NewGuid().ToString("N");
			_resetTokens[token] = new Pending { User = user, Expires = DateTime.Now + ResetTokenLifetime };
			var session = NewSession(c, user);
			return new SessionWithToken { SessionKey = session.SessionKey, Token = token };
		}

		object SetUserPasswordByToken(Call c)
		{
			string token = c.Arg<string>("Token") ?? "", password = c.Arg<string>("NewPassword");
			Pending pending;
			if (!_resetTokens.TryGetValue(token, out pending))
				throw new ShopError("InvalidToken");
			if (pending.Expires < DateTime.Now)
			{
				_resetTokens.Remove(token);
				throw new ShopError("TokenExpired");
			}
			if (password == null || password.Length < MinPasswordLength)
				throw new ShopError("InvalidNewPassword");
			pending.User.Password = password;
			_resetTokens.Remove(token);
			return null;
		}

		#region Address book

		List<LooseAddress> AddressBookOf(SessionState session)
		{
			List<LooseAddress> book;
			if (!_addressBooks.TryGetValue(session.Owner, out book))
				_addressBooks[session.Owner] = book = new List<LooseAddress>();
			return book;
		}

		/// <summary>Per-field error texts; all null means valid. Contact fields are required for an order only.</summary>
		static AddressValidationResult CheckAddress(LooseAddress a, bool needStreet, bool needContact)
		{
			Func<bool, string, string> error = (failed, text) => failed ? text : null;
			return new AddressValidationResult {
				Customer = error(needContact && string.IsNullOrWhiteSpace(a.Customer), "Не указаны имя и фамилия"),
				PhoneNumber = error((needContact || !string.IsNullOrEmpty(a.PhoneNumber)) && !IsPhone(a.PhoneNumber), "Некорректный номер телефона"),
				Email = error((needContact || !string.IsNullOrEmpty(a.Email)) && !IsEmail(a.Email), "Некорректный адрес электронной почты"),
				City = error(needStreet && string.IsNullOrWhiteSpace(a.City), "Не введено название города"),
				Street = error(needStreet && string.IsNullOrWhiteSpace(a.Street), "Не введено название улицы"),
				HouseNumber = error(needStreet && string.IsNullOrWhiteSpace(a.HouseNumber), "Не введен номер дома") ?? error(needStreet && !Regex.IsMatch(a.HouseNumber, @"^\s*\d"), "Номер дома начинается с цифры")
			};
		}

		static bool HasErrors(AddressValidationResult r)
		{
			return new[] { r.Id, r.Customer, r.PhoneNumber, r.Email, r.City, r.Street, r.HouseNumber, r.FlatNumber }.Any(f => f != null);
		}

		object GetAddressBook(Call c)
		{
			return new AddressBook { Addresses = AddressBookOf(c.Session).ToList() };
		}

		object ValidateUserAddress(Call c)
		{
			return new ValidateUserAddressResult { Address = CheckAddress(c.Arg<LooseAddress>("Address") ?? new LooseAddress(), true, false) };
		}

		object UpsertUserAddress(Call c)
		{
			var address = c.Arg<LooseAddress>("Address");
			var book = AddressBookOf(c.Session);
			if (address == null || HasErrors(CheckAddress(address, true, false)))
				throw new ShopError("InvalidAddress");
			if (address.Id == null)
				address.Id = ++_lastAddressId;
			else if (book.RemoveAll(a => a.Id == address.Id) == 0)
				throw new ShopError("InvalidAddress");
			book.Add(address);
			return new AddressIdentifier { AddressId = address.Id.Value };
		}

		#endregion

		#region Notification settings and questions on products

		sealed class Topic
		{
			public int Id;
			public string Owner;
			public SeedProduct Product;
			public List<LcMessage> Messages = new List<LcMessage>();
		}

		readonly Dictionary<string, NotificationSettings> _notifications = new Dictionary<string, NotificationSettings>();
		readonly List<Topic> _topics = new List<Topic>();
		int _lastMessageId;

		// Until set: off, for the first region.
		NotificationSettings NotificationsOf(SessionState session)
		{
			NotificationSettings settings;
			return _notifications.TryGetValue(session.Owner, out settings) ? settings : new NotificationSettings { RegionId = _seed.Regions[0].Id, PushMessages = new PushMessagesSettings() };
		}

		object GetNotificationsSettings(Call c)
		{
			return NotificationsOf(c.Session);
		}

		// The app sends {"NotificationSettings":{...}}; the debug screen's sample holds the fields themselves.
		object SetNotificationsSettings(Call c)
		{
			var settings = c.Arg<NotificationSettings>("NotificationSettings") ?? JToken.FromObject(c.Request.Params).ToObject<NotificationSettings>();
			if (_seed.Regions.All(r => r.Id != settings.RegionId))
				throw new ShopError("InvalidRegionId");
			_notifications[c.Session.Owner] = settings;
			return null;
		}

		Topic TopicArg(Call c)
		{
			int id = c.Arg<int>("TopicId");
			return _topics.Find(t => t.Id == id && t.Owner == c.Session.Owner) ?? throw new ShopError("InvalidTopicId");
		}

		LcMessage AddMessage(Call c, Topic topic)
		{
			var text = c.Arg<string>("Message");
			if (string.IsNullOrWhiteSpace(text))
				throw new ShopError("InvalidMessage");
			var message = new LcMessage { Id = ++_lastMessageId, Message = text.Trim(), CreatedAt = Now.ToString("s"), IsYours = true };
			topic.Messages.Add(message);
			return message;
		}

		object LcCreateTopic(Call c)
		{
			var topic = new Topic { Id = _topics.Count + 1, Owner = c.Session.Owner, Product = ProductArg(c) };
			AddMessage(c, topic);
			_topics.Add(topic);
			return new CreatedTopic { TopicId = topic.Id };
		}

		object LcCreateMessage(Call c)
		{
			return new CreatedMessage { MessageId = AddMessage(c, TopicArg(c)).Id };
		}

		// Latest message first; products as in the region of the caller's notification settings.
		object LcGetTopics(Call c)
		{
			var topics = _topics.Where(t => t.Owner == c.Session.Owner).OrderByDescending(t => t.Messages.Last().Id).ToList();
			var region = _seed.Regions.Find(r => r.Id == NotificationsOf(c.Session).RegionId);
			int limit, offset;
			Paging(c, topics.Count, out limit, out offset);
			return new TopicList {
				Total = topics.Count, Limit = limit, Offset = offset,
				Topics = topics.Skip(offset).Take(limit).Select(t => new TopicInfo {
					Id = t.Id, Product = Info(t.Product, region), CreatedAt = t.Messages[0].CreatedAt, UpdatedAt = t.Messages.Last().CreatedAt,
					FirstMessage = t.Messages[0], LastMessage = t.Messages.Last()
				}).ToList()
			};
		}

		object LcGetMessages(Call c)
		{
			var messages = TopicArg(c).Messages;
			int limit, offset;
			Paging(c, messages.Count, out limit, out offset);
			return new MessageList { Total = messages.Count, Limit = limit, Offset = offset, Messages = messages.Skip(offset).Take(limit).ToList() };
		}

		#endregion

		#region Social sign-in (stand-in)

		object GetSocialEntryPoint(Call c)
		{
			return new SocialEntryPoint { URL = Url + "social/" + c.EnumArg<SocialNetwork>("Network", "InvalidNetwork").ToString().ToLowerInvariant() };
		}

		// From the sign-in page to blank.html, whose #social= token is to be sent on (GetSocialSession).
		object GetSocialTokenUrl(Call c)
		{
			return new SocialTokenUrl { StartFrom = ((SocialEntryPoint)GetSocialEntryPoint(c)).URL, EndOn = Url + "blank.html", ShouldSend = true };
		}

		// What the network would have posted is printed on the server's console.
		object SocialShare(Call c)
		{
			var network = c.EnumArg<SocialNetwork>("Network", "InvalidNetwork");
			Print("[share] " + network + ": " + string.Join(" | ", new[] { "Title", "Text", "Url", "Picture" }.Select(c.Arg<string>).Where(s => !string.IsNullOrEmpty(s))));
			return null;
		}

		// The network's sign-in page: it signs in the network's one stand-in account at once and
		// redirects to blank.html#social=<token>, where the app's WebView flow picks up the token.
		Reply SocialPage(string network)
		{
			string token;
			lock (_sync)
			{
				var email = network + ".user@social.example";
				var user = FindUser(email);
				if (user == null)
				{
					user = new SeedUser { Id = ++_lastUserId, Email = email, DisplayName = "Пользователь " + network, Password = Guid.NewGuid().ToString("N") };
					_seed.Users.Add(user);
				}
				token = Guid.NewGuid().ToString("N");
				_socialTokens[token] = user;
			}
			var target = Url + "blank.html#social=" + token;
			var reply = Html("<html><body><a href=\"" + target + "\">Войти</a></body></html>");
			reply.Status = 302;
			reply.Location = target;
			return reply;
		}

		object GetSocialSession(Call c)
		{
			SeedUser user;
			var token = c.Arg<string>("Token") ?? "";
			if (!_socialTokens.TryGetValue(token, out user))
				throw new ShopError("InvalidToken");
			_socialTokens.Remove(token);
			return NewSession(c, user);
		}

		#endregion
	}
}
