using System;
using System.Collections.Generic;
using System.Windows;
using BrisaVo.Core;
using BrisaVo.SDK.Tools;

namespace EvnoVan
{
	/// <summary>
	/// Starts the utility: reads the command line, opens the log file, registers the services and
	/// shows the main window.
	/// </summary>
	public partial class App : Application
	{
		/// <summary>
		/// The command-line values, given as key=value; each of the five keys is present and empty
		/// when it is not given.
		/// </summary>
		public class Parameters
		{
			private static readonly string[] Keys = { "dfn", "ofn", "sn", "pn", "isc" };

			public Parameters(IEnumerable<string> args)
			{
				ParDictionary = new Dictionary<string, string>();
				foreach (var key in Keys)
					ParDictionary[key] = string.Empty;

				foreach (var arg in args)
				{
					var split = arg.IndexOf('=');
					var key = split > 0 ? arg.Substring(0, split).Trim().TrimStart('-', '/').ToLowerInvariant() : string.Empty;
					if (ParDictionary.ContainsKey(key))
						ParDictionary[key] = arg.Substring(split + 1).Trim().Trim('"');
				}
			}

			public Dictionary<string, string> ParDictionary { get; }
		}

		private void Application_Startup(object sender, StartupEventArgs e)
		{
			Logger.AddLogger(new FileLogger());
			IocDiagnosticsModule.Register();

			var window = new MainWindow(new Parameters(e.Args));
			MainWindow = window;
			window.Show();
		}
	}
}
