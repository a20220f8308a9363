/*
 * Installer custom action that recursively deletes the folder named by the TARGETDIRECTORY session
 * property, logging its start, end and any error to the installer log.
 */
using System;
using Microsoft.Deployment.WindowsInstaller;
using System.IO;

namespace Suite.RemoveFoldersAction
{
    public class CustomActions
    {
        [CustomAction]
        public static ActionResult RemoveFolders(Session session)
        {
            try
            {
                session.Log("BEGIN Remove Folders Custom Action");
                if (Directory.Exists(session["TARGETDIRECTORY"]))
                {
                    // Passing true also deletes all files and subfolders.
                    Directory.Delete(session["TARGETDIRECTORY"], true);
                }
                session.Log("END Remove Folders Custom Action");
            }
            catch(Exception e)
            {
                session.Log("ERROR(new) in Remove Folders Custom Action {0}", e.ToString());
                // Errors are only logged; returning Success stops this action from failing the
                // install.
                return ActionResult.Success;
            }
            return ActionResult.Success;
        }
    }
}
