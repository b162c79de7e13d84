// Starts the replacement shop server (see ShopServer.cs):
//   dotnet run --project stubs/ShopServer -- --port 8085 [--seed path/to/seed.json]
using System;
using System.Threading;

namespace Veltenex.Stubs.Shop
{
	/// <summary>
	/// Runs the server until Ctrl+C or process exit, then stops it.
	/// </summary>
	static class Program
	{
		static void Main(string[] args)
		{
			int port = 8085;
			string seedPath = null;
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port")
					port = int.Parse(args[++i]);
				else if (args[i] == "--seed")
					seedPath = args[++i];
			}

			var server = new ShopServer(port, seedPath);
			server.Start();
			Console.WriteLine("Shop server listening on " + server.Url + " (Ctrl+C to stop)");

			var stopped = new ManualResetEventSlim();
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
			AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopped.Set();
			stopped.Wait();
			server.Stop();
		}
	}
}
