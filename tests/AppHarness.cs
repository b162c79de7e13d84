using System;
using System.IO;
using Launcher;
using Veltenex.Stubs.Shop;
using Xunit;

namespace Veltenex.Tests
{
	/// <summary>The app as a user meets it: the replacement server in-process and the phone (the launcher's Host) on a fresh data folder.</summary>
	public sealed class AppHarness : IDisposable
	{
		public readonly ShopServer Server;
		public readonly StringWriter ServerLog = new StringWriter();
		public readonly string DataDir = Path.Combine(Path.GetTempPath(), "veltenex-test-" + Guid.NewGuid().ToString("N"));
		public Host Host { get; private set; }

		public AppHarness()
		{
			Server = new ShopServer { Log = TextWriter.Synchronized(ServerLog) };
			Server.Start();
			Start();
		}

		/// <summary>Starts (or, after Stop, starts again) the app with the same data folder and waits until it settles.</summary>
		public string Start()
		{
			Host = new Host(DataDir, Server.Url);
			Host.Start();
			return Wait();
		}

		/// <summary>Waits for requests and posted work, fails on an exception the app threw, and returns the screen.</summary>
		public string Wait()
		{
			Host.Wait();
			Assert.Empty(Host.Errors);
			return Host.Screen();
		}

		/// <summary>Taps the first numbered view showing the text and returns the screen once the app has settled.</summary>
		public string Tap(string text)
		{
			Host.Tap(text);
			return Wait();
		}

		/// <summary>Chooses the first city on the first-run screen and confirms it.</summary>
		public string ChooseCity(string city = "Москва")
		{
			Tap("Выберите город");
			Tap(city);
			return Tap("Да, это так");
		}

		public void Dispose()
		{
			Host?.Stop();
			Server.Stop();
			try { Directory.Delete(DataDir, true); } catch (IOException) { }
		}
	}
}
