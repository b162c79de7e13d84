using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using Veltenex.Stubs.Shop;
using Xunit;

namespace Veltenex.Tests
{
	/// <summary>The app as a user meets it: the replacement server in-process and the phone (the launcher's Host) on a fresh data folder.
	/// Each start loads the app into its own AssemblyLoadContext, so its static state begins anew, as in a new process;
	/// Host is therefore the launcher's Launcher.Host seen through dynamic.</summary>
	public sealed class AppHarness : IDisposable
	{
		sealed class AppProcess : AssemblyLoadContext
		{
			protected override Assembly Load(AssemblyName name)
			{
				var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
				// a package beside the tests loads anew too (BinaryFormatter keeps the types it resolved)
				return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
			}
		}

		readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;
		IDisposable _reflectionContext;
		public readonly ShopServer Server;
		public readonly StringWriter ServerLog = new StringWriter();
		public readonly string DataDir = Path.Combine(Path.GetTempPath(), "veltenex-test-" + Guid.NewGuid().ToString("N"));
		public dynamic Host { get; private set; }

		/// <param name="seedPath">the server's data file, when a test needs data other than the shipped seed</param>
		public AppHarness(string seedPath = null)
		{
			Server = new ShopServer(seedPath: seedPath) { Log = TextWriter.Synchronized(ServerLog) };
			Server.Start();
			// the process's HTTP proxy (the launcher's http_proxy): the addresses the code names reach this server
			WebRequest.DefaultWebProxy = new WebProxy(Server.Url, true);
			Start();
		}

		/// <summary>Starts (or, after Stop, starts again) the app with the same data folder and waits until it settles.</summary>
		/// <param name="setServer">false: the app keeps the server address it has stored (as a start without --server)</param>
		public string Start(bool setServer = true)
		{
			var process = new AppProcess();
			_reflectionContext?.Dispose();
			// types named in saved data (BinaryFormatter) resolve in this start's context
			_reflectionContext = process.EnterContextualReflection();
			var host = process.LoadFromAssemblyName(new AssemblyName("Launcher")).GetType("Launcher.Host");
			var app = process.LoadFromAssemblyName(new AssemblyName("VeltenexClientAndroidPhone"));
			Host = Activator.CreateInstance(host, DataDir, setServer ? Server.Url : null, app);
			Host.Start();
			return Wait();
		}

		/// <summary>Waits for requests and posted work, fails on an exception the app threw, and returns the screen.</summary>
		public string Wait()
		{
			Host.Wait();
			Assert.True((int)Host.Errors.Count == 0, string.Join("\n", (System.Collections.Generic.IEnumerable<Exception>)Host.Errors));
			return (string)Host.Screen();
		}

		/// <summary>Taps the first numbered view showing the text and returns the screen once the app has settled.</summary>
		public string Tap(string text)
		{
			// on a busy machine a reply may come after the quiet spell Wait allows: the view is waited for a few times more
			for (int i = 0; ; i++) {
				try { Host.Tap(text); break; }
				catch (ArgumentException) when (i < 10) { Host.Wait(); }
			}
			return Wait();
		}

		/// <summary>Chooses the first city on the first-run screen and confirms it.</summary>
		public string ChooseCity(string city = "Москва")
		{
			// a list opened before the regions came stays empty: it is closed and opened again
			for (int i = 0; i < 5; i++) {
				var screen = Tap("Выберите город");
				if (screen.Contains(city))
					break;
				if (screen.Contains("== popup =="))
					Host.Back();
				Wait();
			}
			Tap(city);
			return Tap("Да, это так");
		}

		public void Dispose()
		{
			Host?.Stop();
			_reflectionContext?.Dispose();
			Server.Stop();
			Thread.CurrentThread.CurrentCulture = _culture;
			Thread.CurrentThread.CurrentUICulture = _culture;
			try { Directory.Delete(DataDir, true); } catch (IOException) { }
		}
	}
}
