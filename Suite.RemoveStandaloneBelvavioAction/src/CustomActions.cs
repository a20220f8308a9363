/*
 * Windows Installer custom action that silently uninstalls a fixed product code through msiexec
 * when a standalone tool executable of major version 2 or later exists under the 32-bit Program
 * Files folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;

namespace Suite.RemoveStandaloneBelvavioAction
{
	public class CustomActions
	{
		[CustomAction]
		public static ActionResult RemoveStandaloneBelvavio(Session session)
		{
			try
			{
				string StandaloneBELVAVIOPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Cyveto", "BELVAVIO Programming Tool", "BELVAVIOProgrammingTool.exe");

				if (File.Exists(StandaloneBELVAVIOPath))
				{
					var vInfo = FileVersionInfo.GetVersionInfo(StandaloneBELVAVIOPath);

					// Only major versions of 2 or more are removed: 2.3 starts the uninstall, 1.9
					// does not.
					if (vInfo.FileMajorPart >= 2)
					{		
						Process process = new Process();
						ProcessStartInfo startInfo = new ProcessStartInfo();

						process.StartInfo = startInfo;
						startInfo.UseShellExecute = false;
						startInfo.RedirectStandardError = true;
						startInfo.FileName = "msiexec.exe";
						startInfo.Arguments = string.Format("/x {0} /qn", "{D9DC3DB9-4B57-402E-994E-2715DB074AAB}");
						// Start does not wait for msiexec to finish.
						process.Start();
					}
				}
				
				session.Log("END Remove BELVAVIO Custom Action");
				// The success and error paths both return NotExecuted, so the result alone does
				// not tell them apart.
				return ActionResult.NotExecuted;
			}
			catch(Exception ex)
			{
				session.Log("ERROR(new) in Remove BELVAVIO Custom Action {0}", ex.ToString());
				return ActionResult.NotExecuted;
			}
		}
	}
}
