/*
 * Installer that hooks the report wizard into the IIS web site named under the MSCRM registry key.
 * Install creates an application pool where the OS allows it, creates the virtual directory and
 * its application, registers ASP.NET script maps, and adds a toolbar button to isv.config.xml.
 * Uninstall removes the directory, the pool and the button. The pool, directory and button steps
 * each check for their item first, so running Install again adds no duplicates. Any exception is
 * shown in a message box and not rethrown, so setup carries on after a failed step.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.DirectoryServices;
using System.Diagnostics;

using RenlaTra.ReportBuilder.CrmProxy;

namespace RenlaTra.ReportBuilder.UI
{
	[RunInstaller (true)]
	public class WizardInstaller : System.Configuration.Install.Installer
	{
		#region member fields
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Set once in the constructor. Install and Uninstall both read it to decide whether the
		/// application pool is created, assigned and removed.
		/// </summary>
		bool useAppPool;
		#endregion

		#region constructors and destructors
		public WizardInstaller()
		{
			// This call is required by the Designer.
			InitializeComponent();

			// False only when the OS version is exactly 5.0. In that case the pool steps are
			// skipped and the application is created with AppCreate2 instead of AppCreate.
			useAppPool = (Environment.OSVersion.Version.Major != 5 || Environment.OSVersion.Version.Minor != 0);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Windows Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

		#region events
		public override void Install(System.Collections.IDictionary savedState)
		{
			base.Install(savedState);

			try
			{
				#region app pool
				if (useAppPool)
				{
					bool found = false;
					DirectoryEntry root = new DirectoryEntry(string.Format("IIS://{0}/W3SVC/AppPools", Environment.MachineName));
					// Names are compared case-insensitively, so a pool that differs only in casing
					// counts as existing and is left alone.
					foreach (DirectoryEntry child in root.Children)
					{
						if (child.Name.Equals("c360ReportWizardAppPool", System.StringComparison.InvariantCultureIgnoreCase))
						{
							found = true;
							break;
						}
					}

					if (!found)
					{
						DirectoryEntry pool = root.Children.Add("c360ReportWizardAppPool", "IIsApplicationPool");
						pool.CommitChanges();
					}
				}
				#endregion

				#region assign c360ReportWizard webservice to c360ReportWizardAppPool
				// The key is opened read-only. WebSite gives the site's metabase path, and
				// WebSitePath gives its folder on disk, which is used later to find
				// isv.config.xml.
				using ( RegistryKey mscrmKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\MSCRM", false) )
				{
					string webSite = mscrmKey.GetValue("WebSite").ToString();
					string webSitePath = mscrmKey.GetValue("WebSitePath").ToString();
					// Keeps what follows "W3SVC" and one separator. For a value of "/LM/W3SVC/1",
					// IndexOf returns 4, 4 + 6 = 10, and the site name is "1".
					string webSiteName = webSite.Substring(webSite.IndexOf(@"W3SVC")+6);
					string vroot = "c360ReportWizard"; //wizard virtual directory

					bool found = false;
					DirectoryEntry root = new DirectoryEntry(string.Format("IIS://{0}/W3SVC/{1}/Root", Environment.MachineName, webSiteName));
					foreach (DirectoryEntry child in root.Children)
					{
						if (child.Name.Equals(vroot, System.StringComparison.InvariantCultureIgnoreCase))
						{
							found = true;
							break;
						}
					}

					if (!found)
					{
						// The directory is created in the metabase before its properties are set
						// and the application is created on it.
						DirectoryEntry entry = root.Children.Add(vroot, "IISWebVirtualDir");
						entry.CommitChanges();
						
						FileInfo assemblyFile = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
						// Points the directory one folder above the one that holds this assembly.
						// With the assembly in X\bin, the web path is X.
						entry.Properties["Path"].Value = assemblyFile.Directory.Parent.FullName; //installed directory
						entry.Properties["AccessRead"][0] = true;
						entry.Properties["AccessScript"][0] = true;

						// The pool id is set before AppCreate so that the new application is bound
						// to the wizard's pool.
						if (useAppPool)
						{
							entry.Properties["AppPoolId"][0] = "c360ReportWizardAppPool";
							entry.Invoke("AppCreate", new object[] {true});
						}
						else
						{
							entry.Invoke("AppCreate2", new object[] {"1"});
						}

						entry.Properties["AppFriendlyName"][0] = vroot;
						// This second commit writes the path, access flags, pool id and friendly
						// name, all of which were set after the entry was first committed.
						entry.CommitChanges();
					}

					// aspnet_regiis -s registers the script maps on this virtual directory only,
					// and -norestart keeps IIS running. It runs on every install, even when the
					// directory already existed, and the installer does not wait for it to finish.
					ProcessStartInfo procInfo = new ProcessStartInfo();
					procInfo.FileName = Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), @"Microsoft.NET\Framework\v2.0.50727\aspnet_regiis.exe");
					procInfo.Arguments = string.Format(@"-s W3SVC/{0}/Root/{1} -norestart", webSiteName, vroot);
					procInfo.CreateNoWindow = true;					
					procInfo.UseShellExecute = false;
					System.Diagnostics.Process.Start(procInfo).Dispose();

					#region isv.config.xml part
					string isvConfigFile = webSitePath + @"\_Resources\isv.config.xml"; 
					if (File.Exists(isvConfigFile))
					{
						System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
						xDoc.Load(isvConfigFile);

						// WinParams="RB" marks the wizard's button, and Uninstall uses the same
						// XPath to find it. If the file already holds the button, it is neither
						// changed nor saved.
						System.Xml.XmlNode wizBtn = xDoc.DocumentElement.SelectSingleNode(@"Root/ToolBar/Button[@WinParams='RB']");
						if (wizBtn == null)
						{
							System.Xml.XmlNode node = xDoc.DocumentElement.SelectSingleNode(@"Root");
							if (node == null)
							{
								node = xDoc.DocumentElement.AppendChild(xDoc.CreateElement(@"Root"));
							}

							// A missing ToolBar goes before Areas if that exists, otherwise after
							// MenuBar, otherwise at the end of Root.
							System.Xml.XmlNode toolBar = node.SelectSingleNode(@"ToolBar");
							if (toolBar == null)
							{
								System.Xml.XmlNode areasNode = node.SelectSingleNode(@"Areas");
								System.Xml.XmlNode menuNode = node.SelectSingleNode(@"MenuBar");

								if (areasNode != null)
								{
									toolBar = node.InsertBefore(xDoc.CreateElement(@"ToolBar"), areasNode);
								}
								else if (menuNode != null)
								{
									toolBar = node.InsertAfter(xDoc.CreateElement(@"ToolBar"), menuNode);
								}
								else
								{
									toolBar = node.AppendChild(xDoc.CreateElement(@"ToolBar"));
								}
							}

							
							wizBtn = toolBar.AppendChild(xDoc.CreateElement(@"Button"));
							wizBtn.Attributes.SetNamedItem(xDoc.CreateAttribute("Title")).Value = "Report Wizard";
							wizBtn.Attributes.SetNamedItem(xDoc.CreateAttribute("ToolTip")).Value = "fenmetec Report Wizard";
							wizBtn.Attributes.SetNamedItem(xDoc.CreateAttribute("Icon")).Value = String.Format(@"/{0}/c360Icon.gif", vroot);
							wizBtn.Attributes.SetNamedItem(xDoc.CreateAttribute("JavaScript")).Value = String.Format(@"openStdWin('/{0}/Default.aspx', 'Search', 700, 600);", vroot);
							wizBtn.Attributes.SetNamedItem(xDoc.CreateAttribute("WinParams")).Value = "RB";

							xDoc.Save(isvConfigFile);
						}
					}
					#endregion
				}
				#endregion
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}

		}

		public override void Uninstall(System.Collections.IDictionary savedState)
		{
			base.Uninstall (savedState);

			try
			{
				RegistryKey mscrmKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\MSCRM", false);
				string webSite = mscrmKey.GetValue("WebSite").ToString();
				string webSitePath = mscrmKey.GetValue("WebSitePath").ToString();
				mscrmKey.Close();
				string webSiteName = webSite.Substring(webSite.IndexOf(@"W3SVC")+6);
				string vroot = "c360ReportWizard";
				DirectoryEntry root = new DirectoryEntry(string.Format("IIS://{0}/W3SVC/{1}/Root", Environment.MachineName, webSiteName));
				// Find throws if the virtual directory is absent. Control then jumps to the catch,
				// so the pool and isv.config.xml steps are skipped.
				root.Children.Remove(root.Children.Find(vroot, "IISWebVirtualDir"));
				root.CommitChanges();

				if (useAppPool)
				{
					DirectoryEntry appPools = new DirectoryEntry(string.Format("IIS://{0}/W3SVC/AppPools", Environment.MachineName));
					foreach (DirectoryEntry child in appPools.Children)
					{
						if (child.Name.Equals("c360ReportWizardAppPool", System.StringComparison.InvariantCultureIgnoreCase))
						{
							appPools.Children.Remove(child);
							appPools.CommitChanges();
							break;
						}
					}
				}

				#region isv.config.xml part
				{
					string isvConfigFile = webSitePath + @"\_Resources\isv.config.xml"; 
					if (File.Exists(isvConfigFile))
					{
						System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
						xDoc.Load(isvConfigFile);

						System.Xml.XmlNode node = xDoc.DocumentElement.SelectSingleNode(@"Root/ToolBar/Button[@WinParams='RB']");
						if (node != null)
						{
							System.Xml.XmlNode toolbar = node.ParentNode;
							toolbar.RemoveChild(node);
							// The ToolBar element is removed only when it has no child nodes left,
							// so buttons added by anything else keep their toolbar.
							if (toolbar.ChildNodes.Count == 0)
							{
								toolbar.ParentNode.RemoveChild(toolbar);
							}
							xDoc.Save(isvConfigFile);
						}
					}
				}
				#endregion
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		public override void Commit(System.Collections.IDictionary savedState)
		{
			base.Commit (savedState);
		}

		public override void Rollback(System.Collections.IDictionary savedState)
		{
			base.Rollback (savedState);
		}
		#endregion
	}

}
