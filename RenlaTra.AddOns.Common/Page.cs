/*
 * Answers the sync requests from OutlookClient.Sync. It reads the command and the optional ticks,
 * picks a license text or a file, and sends it with its UTC last-write ticks in a Ticks header,
 * but only when the client's ticks differ. Matching ticks give an empty body, which the client
 * reads as unchanged. Any error is logged and the response stays empty.
 */
using System.Web;
using System;
using System.Diagnostics;
using System.IO;
using System.Web.UI;

namespace RenlaTra.AddOns.Common
{
	public class Page : System.Web.UI.Page
	{
		#region Constants

		const string logsource = "CommonPage" ;

		#endregion

		#region Event Handlers

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Marks the response as already expired and drops any buffered output, so the body
			// holds only the file content.
			Response.Expires = -1;
			Response.Clear();

			try
			{
				if (Request.Params["sync"] != null)
				{
					string command = Request.Params["sync"];
					string localFile = string.Empty;
					long lastWriteTime = 0;

					// Non-numeric ticks throw, and the catch below leaves an empty response.
					if (Request.Params["ticks"] != null)
						lastWriteTime = Convert.ToInt64(Request.Params["ticks"]);

					switch (command)
					{
						// The license body is generated for the given user and org, but change
						// detection uses the license file's write time. localFile stays empty, so
						// the shared block below is skipped.
						case "lic":
							if (Request.Params["assemblyname"] != null && Request.Params["userid"] != null && Request.Params["orgid"] != null)
							{
								License lic = new License(Request.Params["assemblyname"]);
								if (System.IO.File.Exists(lic.LicenseFile))
								{
									System.IO.FileInfo localFileInfo = new System.IO.FileInfo(lic.LicenseFile);
									long localLastWriteTime = localFileInfo.LastWriteTimeUtc.Ticks;
									if (lastWriteTime != localLastWriteTime)
									{
										Response.AppendHeader("Ticks", localFileInfo.LastWriteTimeUtc.Ticks.ToString());
										Response.Write(lic.GetOutlookOfflineLicense(Request.Params["userid"], Request.Params["orgid"]));
									}
								}
							}
							break;

						// The shared config is served to any caller without a user check.
						case "config":
							localFile = Utils.GetInstalledFolder + "Data\\Config.dat";
							break;

						case "user":
							// Only the signed-in user's own file is served.
							if (Request.Params["userid"] != null && new Guid(Request.Params["userid"]) == CrmHelper.WhoAmI(CrmHelper.InitCrmService()).UserId)
							{
								// GetFullPath resolves relative segments before the check, so only
								// a file directly inside Data passes. dataFolder keeps its
								// trailing separator, which is why one is appended for the
								// comparison.
								string dataFolder = Path.GetFullPath(Utils.GetInstalledFolder + "Data\\");
								string userFile = Path.GetFullPath(dataFolder + Request.Params["userid"] + ".dat");
								if (string.Equals(Path.GetDirectoryName(userFile) + Path.DirectorySeparatorChar, dataFolder, StringComparison.OrdinalIgnoreCase))
									localFile = userFile;
							}
							break;
					}			

					// Unknown commands and non-matching users leave localFile empty, so nothing is
					// written.
					if (localFile.Length > 0 && System.IO.File.Exists(localFile))
					{
						System.IO.FileInfo localFileInfo = new System.IO.FileInfo(localFile);
						long localLastWriteTime = localFileInfo.LastWriteTimeUtc.Ticks;
						if (lastWriteTime != localLastWriteTime)
						{
							Response.AppendHeader("Ticks", localLastWriteTime.ToString());
							Response.WriteFile(localFile);
						}
					}
				}

			}
			catch (Exception er)
			{
				Logger.LogErrorMessage(er.Message + "\n" + er.StackTrace, logsource) ;
			}

		}

		#endregion
	}
}
