// The host's part (the launcher): a console stand-in for the phone. It starts the app, prints the screen and
// reads commands from standard input; Host does the work.
using System;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Launcher
{
	/// <summary>
	/// Starts the app through Host with the --data and --server options and waits until it is idle.
	/// It then runs one command per line of standard input until quit, stop or the end of input,
	/// printing the screen after each command that acts on the app.
	/// </summary>
	static class Program
	{
		const string Help = @"commands:
  screen                  print the screen (interactive views are numbered)
  tap N | tap ""text""      tap view N, or the first numbered view showing the text
  type N text             type the text into field N (a rating bar takes a number)
  enter N                 press the keyboard's action key in field N
  drag N FROM TO          drag a finger across view N, FROM and TO as parts (0 to 1) of its width
  back                    the back key
  wait                    wait until requests and posted work are done
  location LAT LON        a location fix
  scan CODE               the camera reads a barcode
  notifications           list posted notifications
  open-notification N     open notification N
  dialed                  the intents the app started (dialled numbers, links, activities, services)
  analytics               the analytics hits the app sent (events and views, with custom dimensions)
  stop                    Android stops the app: state is saved for the next start
  quit                    leave
  help                    this text";

		// Android ends the app's process when it stops the app; the image loader's worker threads would keep it alive here.
		static int Main(string[] args)
		{
			int code = Run(args);
			Console.Out.Flush();
			Environment.Exit(code);
			return code;
		}

		static int Run(string[] args)
		{
			string data = "android-data", server = null;
			for (int i = 0; i + 1 < args.Length; i += 2) {
				if (args[i] == "--data") data = args[i + 1];
				else if (args[i] == "--server") server = args[i + 1];
				else { Console.Error.WriteLine("usage: Launcher [--data DIR] [--server URL]"); return 2; }
			}
			var host = new Host(data, server);
			host.Start();
			host.Wait();
			Console.Write(host.Screen());
			string line;
			while ((line = Console.ReadLine()) != null) {
				var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 0) continue;
				try {
					switch (parts[0]) {
						case "quit": return 0;
						case "help": Console.WriteLine(Help); continue;
						case "screen": break;
						case "tap":
							var rest = line.Trim().Substring(3).Trim();
							if (int.TryParse(rest, out var n)) host.Tap(n); else host.Tap(rest.Trim('"'));
							break;
						case "type": host.Type(int.Parse(parts[1]), parts.Length > 2 ? parts[2] : ""); break;
						case "enter": host.Enter(int.Parse(parts[1])); break;
						case "drag":
							var d = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
							host.Drag(int.Parse(d[1]), float.Parse(d[2], CultureInfo.InvariantCulture), float.Parse(d[3], CultureInfo.InvariantCulture));
							break;
						case "back": host.Back(); break;
						case "wait": host.Wait(); break;
						case "location":
							var ll = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
							host.Location(ll[0], ll[1]);
							break;
						case "scan": if (!host.Scan(parts[1])) Console.WriteLine("(no scanner is open)"); break;
						case "notifications": Console.Write(host.Notifications()); continue;
						case "open-notification": host.OpenNotification(int.Parse(parts[1])); break;
						case "dialed": Console.Write(host.Intents()); continue;
						case "analytics": Console.Write(host.Analytics()); continue;
						case "stop": host.Stop(); Console.WriteLine("(stopped; the next start restores the state)"); return 0;
						default: Console.WriteLine("unknown command; type help"); continue;
					}
				} catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException) {
					Console.WriteLine("(" + e.Message + ")");
					continue;
				}
				Console.Write(host.Screen());
			}
			return 0;
		}
	}
}
