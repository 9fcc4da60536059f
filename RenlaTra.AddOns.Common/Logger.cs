#region

using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

#endregion

namespace RenlaTra.AddOns.Common
{
	/// <summary>
	///     Logger for add-on assemblies. Class writes messages to the event log.
	/// </summary>
	public class Logger
	{
		#region Methods

		/// <summary>
		///     Writes messages into the  log.
		///     What Log should be seen can be controlled by configuring registry.
		///     The maximum level is defined by LogLevel in REGKEY (HKLM\Software\RenlaTra\Add-Ons). Add-On settings are
		///     defined by LogLevel in the Add-On subkey, or, if the subkey is missing, by the value (Add-On name)LogLevel.
		///     The outputed log level depends on the key values. E.g.
		///     RenlaTra.AddOns.Utilities.netLogLevel = 2
		///     means that only log messages of level 1 and 2 are outputed (the higher the level, the more context specific) messages
		///     are outputed.
		///     Log level by default is configured to suppress all log messages (log level = 0).
		/// </summary>
		/// <param name="message">Message</param>
		/// <param name="source">Add-On name.</param>
		public static void LogDebugMessage(string message, string source)
		{
			LogDebugMessage(message, source, 1);
		}

		/// <summary>
		///     Writes messages to the debug log.
		///     What Log should be seen can be controlled by configuring registry.
		///     The maximum level is defined by LogLevel in REGKEY (HKLM\Software\RenlaTra\Add-Ons). Add-On settings are
		///     defined by LogLevel in the Add-On subkey, or, if the subkey is missing, by the value (Add-On name)LogLevel.
		///     The outputed log level depends on the key values. E.g.
		///     RenlaTra.AddOns.Utilities.netLogLevel = 2
		///     means that only log messages of level 1 and 2 are outputed (the higher the level, the more context specific) messages
		///     are outputed.
		///     Log level by default is configured to suppress all log messages (log level = 0).
		/// </summary>
		/// <param name="message">Message</param>
		/// <param name="level">Log Level</param>
		/// <param name="source">Add-On name.</param>
		public static void LogDebugMessage(string message, string source, int level)
		{
			if (level <= GetLogLevel(source))
			{
				LogMessage(message, source, EventLogEntryType.Information);
			}
		}

		/// <summary>
		///     Logs error messages.
		/// </summary>
		/// <param name="message">Message</param>
		/// <param name="source">Add-On name.</param>
		public static void LogErrorMessage(string message, string source)
		{
			LogMessage(message, source, EventLogEntryType.Error);
		}

		/// <summary>
		///     Logs messages in the eventlog.
		/// </summary>
		/// <param name="message">Message</param>
		/// <param name="msgType">Message Type</param>
		/// <param name="source">Add-On name.</param>
		public static void LogMessage(string message, string source, EventLogEntryType msgType)
		{
			try
			{
				if (!EventLog.SourceExists(source))
				{
					EventLog.CreateEventSource(source, "RenlaTra");
				}

				using (var log = new EventLog())
				{
					log.Source = source;
					log.Log = "RenlaTra";
					log.WriteEntry(message, msgType);
				}
			}
			catch
			{
				string filepath = Utils.GetInstalledFolder + "Log";
				if (!Directory.Exists(filepath))
				{
					Directory.CreateDirectory(filepath);
				}

				filepath += "\\Logger.log";
				StreamWriter stream = File.AppendText(filepath);
				stream.WriteLine("{0}\t{1}\t{2}\t{3}", DateTime.Now, source, message, msgType);
				stream.Flush();
				stream.Close();
			}
		}

		/// <summary>
		///     Gets log level.
		/// </summary>
		/// <param name="source">Add-On Name.</param>
		/// <returns>The log level.</returns>
		private static int GetLogLevel(string source)
		{
			int result = 0;

			try
			{
				RegistryKey local = Registry.LocalMachine;
				RegistryKey regkey = local.OpenSubKey("Software\\RenlaTra\\Add-Ons");

				if (regkey != null)
				{
					var maxLevel = int.Parse(regkey.GetValue("LogLevel", "0").ToString());
					if (maxLevel > 0)
					{
						int sourceLevel = 0;
						RegistryKey reqsource = local.OpenSubKey("Software\\RenlaTra\\Add-Ons\\" + source);
						if (reqsource != null)
						{
							sourceLevel = int.Parse(reqsource.GetValue("LogLevel", "0").ToString());
							reqsource.Close();
						}
						else
						{
							sourceLevel = int.Parse(regkey.GetValue(source + "LogLevel", "0").ToString());
						}

						if (sourceLevel > maxLevel)
						{
							result = maxLevel;
						}
						else
						{
							result = sourceLevel;
						}
					}
					else
					{
						result = maxLevel;
					}
					regkey.Close();
				}
			}
			catch
			{
			}

			return result;
		}

		#endregion
	}
}
