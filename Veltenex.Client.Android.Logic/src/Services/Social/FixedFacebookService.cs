/*
 * Overrides the Facebook service's username lookup. It sends an authenticated GET to the Graph API
 * /me endpoint, signed with the given account properties. It then reads the name field from the
 * JSON reply using RestSharp's JsonDeserializer.
 */
using System;
using System.Collections.Generic;
using RestSharp;
using RestSharp.Deserializers;
using Xamarin.Auth;
using Xamarin.Social;
using Xamarin.Social.Services;

namespace Veltenex.Client.Android.Logic.Services.Social
{
	/// <summary>
	/// Fix problem with reading username from accountProperties
	/// </summary>
	public class FixedFacebookService : FacebookService
	{
		protected override System.Threading.Tasks.Task<string> GetUsernameAsync(IDictionary<string, string> accountProperties)
		{
			var request = CreateRequest("GET", new Uri("https://graph.facebook.com/me"), new Account(string.Empty, accountProperties));
			return request.GetResponseAsync().ContinueWith(t =>
			                                                	{
			                                                		// If the request failed, t.Result throws an
			                                                		// AggregateException, which faults the returned
			                                                		// task.
			                                                		var reply = t.Result.GetResponseText();
			                                                		var json = new JsonDeserializer().Deserialize<User>(new RestResponse { Content = reply });
			                                                		return json.Name;
			                                                	});
		}

		/// <summary>
		/// Only Name is mapped, so other fields in the reply are ignored.
		/// </summary>
		private class User
		{
			public string Name { get; set; }
		}

	}
}
