/*
 * Lists, deletes and downloads deployment records through the "deployments" service. List parses
 * each deployment element, including its file entries, into a DeploymentRecord. Download and
 * DownloadAll map every file to a local path inside a per-deployment folder, create that folder,
 * and hand the items to the base Download. The folder is named from the deployment timestamp and
 * name. All local names pass through CombineWithin, which rejects any name that would resolve
 * outside the chosen base folder.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.Linq;
using System.IO;


namespace TelvaLio.Services.Deployments {

    /// <summary>
    /// A client interface for accessing the Deployments service on an embedded host.
    /// </summary>
    public class Client : AClient {
        /// <summary>
        /// Create an instance using the specified transport factory.
        /// </summary>
        /// <param name="transportFactory">a IClientTransportFactory instance</param>
        public Client(IClientTransportFactory transportFactory) :
            base(transportFactory, "deployments", new System.Version(1, 0, 0), new System.Version(2, 0, 0)) {
        }

        // Static members ////////////////////////////////////////////////////////

        private static readonly TelvaLio.Foundation.EnumBinder<Result> RESULT_BINDER;
        /// <summary>
        /// This is the pattern of the timestamp text in list replies. Local file and folder names
        /// use a second pattern with no underscore between date and time.
        /// </summary>
        private static readonly string DATETIME_FORMAT;

        /// <summary>
        /// Each text value the service may send for a result is bound to its Result member. The
        /// strings have to match the service's spelling exactly.
        /// </summary>
        static Client() {
            DATETIME_FORMAT = "ddMMyyyy_HHmmss";
            RESULT_BINDER = new TelvaLio.Foundation.EnumBinder<Result>();
            RESULT_BINDER.Bind("None", Result.None);
            RESULT_BINDER.Bind("Completed", Result.Completed);
            RESULT_BINDER.Bind("Interrupted", Result.Interrupted);
            RESULT_BINDER.Bind("TimedOut", Result.TimedOut);
            RESULT_BINDER.Bind("Crashed", Result.Crashed);
            RESULT_BINDER.Bind("Stalled", Result.Stalled);
        }

        public static string GetSpecificDownloadPath(IDeploymentRecord deployment, string downloadPath) {
            // The folder is the base path plus the timestamp prefix plus the deployment name. For
            // example, 5 March 2021 14:30:00 and name "Run1" under "C:\data" give
            // "C:\data\05032021143000_Run1".
            return CombineWithin(downloadPath, GetLocalLeafName(deployment, deployment.Name));
        }

        // Client methods ////////////////////////////////////////////////////////

        /// <summary>
        /// Return the available deployments.
        /// </summary>
        /// <returns>
        /// An IEnumerable for the available deployments 
        /// </returns>
        public System.Collections.Generic.IEnumerable<IDeploymentRecord> List() {
             System.Collections.Generic.IEnumerable<IDeploymentRecord> result;
            OperationResult response = Execute("list");
            System.Collections.Generic.IList<IDeploymentRecord> deployments = new System.Collections.Generic.List<IDeploymentRecord>();

            System.Xml.XmlNode documentElement = response.Document.DocumentElement;
            // The leading "//" matches deployment elements at any depth, not only direct children
            // of the root.
            System.Xml.XmlNodeList nodeList = documentElement.SelectNodes("//deployment");
            foreach (System.Xml.XmlNode node in nodeList) {
                int id = Util.RequireNamedInt32Attribute(response, node, "id");
                string name = Util.RequireSingleNodeValue(response, node, "name");
                string resultStr = Util.RequireSingleNodeValue(response, node, "result");
                Result result2 = RESULT_BINDER.GetEnumValue(resultStr);
                string sequenceName = Util.RequireSingleNodeValue(response, node, "sequenceName");
                string timestampStr = Util.RequireSingleNodeValue(response, node, "timestamp");
                DateTime timestamp;
                // A single bad timestamp aborts the whole listing rather than skipping that one
                // deployment.
                if (!DateTime.TryParseExact(timestampStr, DATETIME_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out timestamp)) {
                    throw new OperationLogicException(response, "Invalid date/time received");
                }
                int dataSize = Util.RequireSingleInt32NodeValue(response, node, "dataSize");

                // Each file is read from a file element under files. The file name is the element
                // text.
                XmlNodeList fileList = node.SelectNodes("files/file");
                IList<DeploymentFile> files = new List<DeploymentFile>();
                string filePrefix;
                foreach(XmlNode fileNode in fileList)
                {
                    XmlElement fileElement = (XmlElement) fileNode; 
                    // The default 1.0.0 applies only when the version attribute is absent.
                    Version rstFileVersion = new Version(1, 0, 0);
                    if (fileElement.HasAttribute("version"))
                    {
                        // Version.TryParse sets its out value to null on failure. So an attribute
                        // that is present but unparsable yields a null Version, not the 1.0.0
                        // default.
                        Version.TryParse(fileElement.GetAttribute("version"), out rstFileVersion);
                    }
                    files.Add(new DeploymentFile(fileNode.InnerText, rstFileVersion));
                }

                // This is the same prefix GetLocalLeafName builds, so FilePrefix matches the names
                // the download methods write.
                filePrefix = timestamp.ToString("ddMMyyyyHHmmss") + "_";
                deployments.Add((IDeploymentRecord) new DeploymentRecord(id, name, result2, sequenceName, timestamp, dataSize, filePrefix, files));
            }
            result = deployments;
            return result;
        }
        
        /// <summary>
        /// Delete a deployment from the device.
        /// </summary>
        /// <param name="deployment">a deployment</param>
        public void Delete(IDeploymentRecord deployment) {
            // Only the numeric id is sent. The record itself is not changed, so a later List call
            // reflects the deletion.
            Execute("delete", new Parameter("id", deployment.Id));
        }
        
        public IDownloadModel Download(IDeploymentRecord deployment, string downloadPath) {
            string specificDownloadPath;
            try
            {
                specificDownloadPath = GetSpecificDownloadPath(deployment, downloadPath);
                // CreateDirectory does nothing if the folder exists. A failure in the path check
                // or in creation is traced and rethrown unchanged, before any download starts.
                Directory.CreateDirectory(specificDownloadPath);
            }catch(Exception)
            {
                Trace.TraceError("Exception while creating deployment download directory. Rethrowing  ...");
                throw;
            }

            // Each item pairs the remote file name with a local path built as folder plus
            // timestamp prefix plus file name. For example, "a.rst" becomes "05032021143000_a.rst"
            // inside the folder. ToList forces every path check to run here rather than during the
            // transfer.
            IEnumerable<DataItem> items = deployment.Files.Select(s => new DataItem(s.Name, CombineWithin(specificDownloadPath, GetLocalLeafName(deployment, s.Name)), new Parameter("id", deployment.Id), new Parameter("file", s.Name))).ToList<DataItem>();

            // A deployment with no files returns null instead of an empty download model, so
            // callers must check for null.
            if (items.Count() > 0) {
                return this.Download("data", items);
            } else {
                return null;
            }
        }

        /// <summary>
        /// All deployments' folders are created and their items collected before one combined
        /// download is started. A failure on any deployment aborts the call before anything is
        /// transferred.
        /// </summary>
        public IDownloadModel DownloadAll(IEnumerable<IDeploymentRecord> deployments, string downloadPath) {
            IList<DataItem> itemList = new List<DataItem>();
            foreach (IDeploymentRecord deployment in deployments) {
                string specificDownloadPath;
                try {
                    specificDownloadPath = GetSpecificDownloadPath(deployment, downloadPath);
                    Directory.CreateDirectory(specificDownloadPath);
                } catch (Exception) {
                    Trace.TraceError("Exception while creating deployment download directory. Rethrowing  ...");
                    throw;
                }

                IEnumerable<DataItem> items = deployment.Files.Select(s => new DataItem(s.Name, CombineWithin(specificDownloadPath, GetLocalLeafName(deployment, s.Name)), new Parameter("id", deployment.Id), new Parameter("file", s.Name))).ToList<DataItem>();
                foreach (DataItem item in items) {
                    itemList.Add(item);
                }
            }

            if (itemList.Count > 0) {
                return this.Download("data", itemList);
            }
            else {
                // Null is returned when the input is empty or none of the deployments has files.
                return null;
            }
        }

        // Internal members //////////////////////////////////////////////////////

        private static string GetLocalLeafName(IDeploymentRecord deployment, string remoteLeafName) {
            // The timestamp is formatted with the current culture but uses only numeric fields.
            // For example, 5 March 2021 14:30:00 gives "05032021143000_".
            string timestamp = deployment.Timestamp.ToString("ddMMyyyyHHmmss") + "_";
            return timestamp + remoteLeafName;
        }

        private static string CombineWithin(string basePath, string leafName) {
            // Path.Combine returns the leaf alone when the leaf is rooted, and the check below
            // then rejects it.
            string combined = Path.Combine(basePath, leafName);
            // An empty base resolves against the current directory. A trailing separator is forced
            // onto the base so that "C:\data" does not accept "C:\data2\x".
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(combined);
            // The comparison is ordinal and ignores case. For example, the leaf "..\x" under
            // "C:\data" resolves to "C:\x", which does not start with "C:\data\", so an
            // IOException is thrown.
            if (!full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase)) {
                throw new IOException(string.Format("Name '{0}' resolves outside of '{1}'", leafName, basePath));
            }
            // The combined path is returned, not the full path, so a relative base stays relative.
            return combined;
        }
    }
    
    /// <summary>
    /// A record of an RST file that is part of a Deployment record.
    /// </summary>
    public struct DeploymentFile {
        /// <summary>
        /// As a struct, a default DeploymentFile has a null name and a null version.
        /// </summary>
        private System.String name;
        private System.Version version;
        public DeploymentFile(System.String name, System.Version version) {
            this.name = name;
            this.version = version;
        }
        public System.String Name {
            get { return name; }
        }
        public System.Version Version {
            get { return version; }
        }
    }

    /// <summary>
    /// A record of an deployment on the system.
    /// </summary>
    class DeploymentRecord : IDeploymentRecord {
        /// <summary>
        /// Create an instance with the specified service type parameters.
        /// </summary>
        /// <param name="id">the deployment id</param>
        /// <param name="name">the deployment label</param>
        /// <param name="result">the result of the sequence completion</param>
        /// <param name="sequenceName">the sequence name</param>
        /// <param name="timestamp">the timestamp</param>
        /// <param name="dataSize">the deployment data size</param>
        /// <param name="filePrefix">the local file name prefix</param>
        /// <param name="files">the deployment files</param>
        public DeploymentRecord(int id, string name, Result result, string sequenceName, DateTime timestamp, int dataSize, string filePrefix, IEnumerable<DeploymentFile>files) {
            Id = id;
            Name = name;
            Result = result;
            SequenceName = sequenceName;
            Timestamp = timestamp;
            DataSize = dataSize;
            // List builds this prefix with the same pattern GetLocalLeafName uses for local file
            // names.
            FilePrefix = filePrefix;
            Files = files;
        }
        
        /// <summary>
        /// Get the id for this deployment.
        /// </summary>
        public int Id { get; private set; }
        /// <summary>
        /// Get the name for this deployment.
        /// </summary>
        public string Name { get; private set; }
        /// <summary>
        /// Get the result for this deployment.
        /// </summary>
        public Result Result { get; private set; }
        /// <summary>
        /// Get the sequenceName for this deployment.
        /// </summary>
        public string SequenceName { get; private set; }
        /// <summary>
        /// Get the timestamp for this deployment.
        /// </summary>
        public DateTime Timestamp { get; private set; }

        /// <summary>
        /// Get the dataSize for this deployment.
        /// </summary>
        public int DataSize { get; private set; }
        /// <summary>
        /// Get the filePrefix for this deployment.
        /// </summary>
        public string FilePrefix { get; private set; }
        /// <summary>
        /// Get the files for this deployment.
        /// </summary>
        public IEnumerable<DeploymentFile> Files { get; private set; }
    }
    
  
}
