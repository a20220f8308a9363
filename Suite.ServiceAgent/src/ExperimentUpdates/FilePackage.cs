/*
 * Runs an SQL script embedded in the assembly, whose resource name is built from the step's
 * DbVersion, as one command on the connection that Update provides.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using log4net;
using Suite.Foundation;

namespace Suite.ServiceAgent.ExperimentUpdates
{
	internal class FilePackage : APackage
	{
		protected FilePackage(int dbVersion) : base(dbVersion)
		{				
		}
		protected override void DoUpdate()
		{
			var assembly = Assembly.GetAssembly(typeof(DatabaseUpdater));
			// For DbVersion 12 this is Suite.ServiceAgent.ExperimentUpdates.12.txt.
			string resPath = String.Format("Suite.ServiceAgent.ExperimentUpdates." + DbVersion + ".txt");
			Stream strm = assembly.GetManifestResourceStream(resPath);

			if(strm != null)
			{
				using(var reader = new StreamReader(strm))
				{
					string scriptContent = reader.ReadToEnd();
					ExecuteNonQuery(scriptContent);
				}
			}
			else
			{
				// A missing script logs the path and throws, so Update does not record the new
				// version.
				Log.Error("Unable to open stream to update script (should be an embedded resource. Path: " + resPath);
				throw new InvalidOperationException("Missing update script");
			}
		}
		private const string UPDATES_FOLDER = "ExperimentUpdates";
		private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }	
}
