// Stand-in for Xamarin.Auth (the component-era OAuth library), not the real thing: there is no web sign-in here.
// An Account holds what a sign-in gave; a request made with an account answers from the account's own properties
// (as JSON), the way a social network's "who am I" request answers with the signed-in user.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;

namespace Xamarin.Auth
{
	public class Account
	{
		public Account(string username, IDictionary<string, string> properties)
		{
			Properties = new Dictionary<string, string>(properties);
		}

		public Dictionary<string, string> Properties { get; private set; }
	}

	public class Request
	{
		public Request(string method, Uri url, Account account)
		{
			Account = account;
		}

		public Account Account { get; private set; }

		public virtual Task<Response> GetResponseAsync()
		{
			return Task.FromResult(new Response(JsonSerializer.Serialize(Account.Properties)));
		}
	}

	public class Response : IDisposable
	{
		private readonly string _text;

		public Response(string text)
		{
			_text = text;
		}

		public virtual string GetResponseText()
		{
			return _text;
		}

		public void Dispose()
		{
		}
	}
}
