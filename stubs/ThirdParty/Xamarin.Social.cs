// Stand-in for Xamarin.Social (the component-era sharing library, Android flavour), not the real thing: no social
// network is reached. The authenticate UI completes on the UI thread with an account whose user name the service
// works out from its properties (GetUsernameAsync, which an app may override); the share UI completes with Done and
// records the shared text and links in Service.Shared so the host can print them.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Auth;

namespace Xamarin.Social
{
	public class Item
	{
		public Item()
		{
			Links = new List<Uri>();
		}

		public string Text { get; set; }

		public IList<Uri> Links { get; private set; }
	}

	public enum ShareResult
	{
		Cancelled,
		Done
	}

	public abstract class Service
	{
		/// <summary>Everything shared, as "title: text links", in order.</summary>
		public static readonly List<string> Shared = new List<string>();

		private static readonly Handler UiHandler = new Handler(Looper.MainLooper);

		protected Service(string title)
		{
			Title = title;
		}

		public string Title { get; private set; }

		public virtual Intent GetShareUI(Activity activity, Item item, Action<ShareResult> completed)
		{
			var text = (item.Text + " " + string.Join(" ", item.Links)).Trim();
			UiHandler.Post(() =>
			{
				lock (Shared)
				{
					Shared.Add(Title + ": " + text);
				}
				completed(ShareResult.Done);
			});
			return new Intent("xamarin.social.SHARE").PutExtra("service", Title).PutExtra("text", text);
		}

		public Intent GetAuthenticateUI(Activity activity, Action<Account> completed)
		{
			var properties = new Dictionary<string, string>
			{
				{ "access_token", Guid.NewGuid().ToString("N") },
				{ "name", Title + " user" }
			};
			UiHandler.Post(() => completed(new Account(GetUsernameAsync(properties).Result, properties)));
			return new Intent("xamarin.social.AUTHENTICATE").PutExtra("service", Title);
		}

		public Request CreateRequest(string method, Uri url, Account account)
		{
			return new Request(method, url, account);
		}

		protected virtual Task<string> GetUsernameAsync(IDictionary<string, string> accountProperties)
		{
			return Task.FromResult(accountProperties["name"]);
		}
	}

	public abstract class OAuth1Service : Service
	{
		protected OAuth1Service(string title) : base(title)
		{
		}

		public string ConsumerKey { get; set; }

		public string ConsumerSecret { get; set; }

		public Uri CallbackUrl { get; set; }
	}

	public abstract class OAuth2Service : Service
	{
		protected OAuth2Service(string title) : base(title)
		{
		}

		public string ClientId { get; set; }

		public string ClientSecret { get; set; }

		public string Scope { get; set; }
	}
}

namespace Xamarin.Social.Services
{
	public class FacebookService : OAuth2Service
	{
		public FacebookService() : base("Facebook")
		{
		}
	}

	public class TwitterService : OAuth1Service
	{
		public TwitterService() : base("Twitter")
		{
		}
	}
}
