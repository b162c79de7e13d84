/*
 * Uploads Fatal items as JSON to a server, saving each to storage first and clearing it after a
 * successful upload. A report still in storage is resent asynchronously when an instance for the
 * same URL is next constructed.
 */
using System;
using System.Net;

namespace Calvalin.Logging
{
	public class SimpleNetOutput : ILogOutput
	{
		private const string LastErrorKeyFormat = "Calvalin.Logging.SimpleNetOutput.LastError.[{0}]"; 
		
		private WebClient _webClient;
		
		private Uri _serverUri;
		
		private IErrorStorage _storage;
		
		private string _lastErrorKey;
		
		public SimpleNetOutput(IErrorStorage storage = null, string serverUrl = "http://bugs.example/Error/Add-Json")
		{
			// The key includes the URL, so each server keeps its own pending report.
			_lastErrorKey = string.Format(LastErrorKeyFormat, serverUrl);
		
			_serverUri = new Uri(serverUrl);			
			
			_storage = storage ?? new EmptyErrorStorage();
			
			UploadLastErrorIfExists();
		}
		
		private WebClient WebClient
		{
			get
			{
				return _webClient ?? (_webClient = CreateWebClient());
			}
		}
		
		public void Write(LogItem logItem)
		{
			if (logItem.Level.Equals(LogLevel.Fatal))
			{
				var error = logItem.ToJson();
				
				// Saved before sending, so a failed upload leaves it for the next start.
				_storage.Save(_lastErrorKey, error);
				
				try
				{
					WebClient.UploadString(_serverUri, error);
				}
				catch (WebException)
				{
					// Returns without clearing storage, keeping the report for a later retry.
					return;
				}
				catch (NotSupportedException)
				{
					return;
				}
				
				_storage.Save(_lastErrorKey, null);
			}
		}
		
		private void UploadLastErrorIfExists()
		{
			var lastError = _storage.Load(_lastErrorKey);

			if (!string.IsNullOrEmpty(lastError) && !WebClient.IsBusy)
				WebClient.UploadStringAsync(_serverUri, null, lastError, lastError);
		}

		private void UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
		{
			// Clears only if storage still holds the report that was sent, so a newer report isn't
			// erased.
			if (!e.Cancelled && e.Error == null && Equals(e.UserState, _storage.Load(_lastErrorKey)))
				_storage.Save(_lastErrorKey, null);
		}
		
		private WebClient CreateWebClient()
		{
			var client = new WebClient();
			
			client.UploadStringCompleted += UploadStringCompleted;
			
			return client;
		}
		
		private class EmptyErrorStorage : IErrorStorage
		{
			public EmptyErrorStorage()
			{
			}
			
			public string Load(string key)
			{
				return null;
			}
			
			public void Save(string key, string value)
			{
			}

		}
	}
}
