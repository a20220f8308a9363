/*
 * Keeps named string values as child elements of a Data root in an encrypted XML file under the
 * common application data folder. Each write decrypts the whole file into an XmlDocument, edits
 * it, re-encrypts it and overwrites the file, clearing the Hidden and System attributes first and
 * setting them again afterwards. GetValue and RemoveValue never create the file, so SetValue must
 * have run at least once before them or the file read throws.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.IO;
using System.Xml;
using log4net;

namespace Suite.Foundation
{
    [ExcludeFromCodeCoverage]
    public static class LicenseFileHandler
    {
        /// <summary>
        /// The other three paths reuse this path's folder through GetDirectoryName.
        /// </summary>
        public static readonly string LicenseFilePath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Cyveto", "SensorTrace Suite", "SuiteInfo.sinfo");
        public static readonly string LicenseFilePathProfile = Path.Combine(Path.GetDirectoryName(LicenseFilePath), "ProfileInfo.sinfo");
        public static readonly string LicenseFilePathRate = Path.Combine(Path.GetDirectoryName(LicenseFilePath), "RateInfo.sinfo");
        public static readonly string LicenseFilePathField = Path.Combine(Path.GetDirectoryName(LicenseFilePath), "FieldInfo.sinfo");

        /// <summary>
        ///     Function for setting an Xml key to the License File (SuiteInfo.sinfo).
        /// </summary>
        /// <param name="name">Name of the Xml Element/Key</param>
        /// <param name="value">The value that will be written in the Xml Element/Key</param>
        public static void SetValue(string name, string value)
        {
            // On first use the folder and a file holding an empty Data root are created, so the
            // decrypt and LoadXml below always have a document to parse.
            if (!File.Exists(LicenseFilePath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LicenseFilePath));
                File.WriteAllText(LicenseFilePath, Cryptography.Encrypt("<Data></Data>", true));
            }

            var fInfo = new FileInfo(LicenseFilePath);
            // Remove file attributes, to allow us to write a new file
            fInfo.Attributes &= ~FileAttributes.Hidden; // Remove Hidden flag
            fInfo.Attributes &= ~FileAttributes.System;   // Remove System flag

            var xDoc = new XmlDocument();

            var decryptFileString = Cryptography.Decrypt(File.ReadAllText(LicenseFilePath));
            xDoc.LoadXml(decryptFileString);    // Load the decrypted license file into the XmlDocument
            // The value goes in as text, so XML special characters in it are escaped rather than
            // parsed as markup.
            XmlNode newElem = xDoc.CreateNode("element", name, "");
            newElem.InnerText = value;
            // Without a root nothing is added, yet the file is still re-encrypted and rewritten
            // below.
            if (xDoc.DocumentElement != null)
            {
                xDoc.DocumentElement.AppendChild(newElem);      // Create the new element or key

                // SelectSingleNode returns the first match in document order, so a key already in
                // the file is found ahead of the element just appended; replacing it moves the new
                // element into the old one's position, leaving one element for that key.
                XmlNode oldElem = xDoc.DocumentElement.SelectSingleNode(name);    // Find already old element in xml file if any, to be overwritten by the new Element
                if (oldElem != null)
                {
                    xDoc.DocumentElement.ReplaceChild(newElem, oldElem);
                }
            }
            var encryptedFileString = Cryptography.Encrypt(xDoc.OuterXml, true);
            // StreamWriter truncates and overwrites the whole file, which Windows refuses while
            // the file is marked Hidden or System.
            var sw = new StreamWriter(LicenseFilePath);
            // Write Xml file with the encrypted file content using the Writer (sw) object
            sw.Write(encryptedFileString);
            sw.Close();

            // The flags are set again only after a successful write; an exception above leaves the
            // file without them.
            fInfo.Attributes |= FileAttributes.Hidden; // Add Hidden flag
            fInfo.Attributes |= FileAttributes.System; // Add System flag

        }

        /// <summary>
        ///     Function for getting the value of an Xml key from the License File (SuiteInfo.sinfo).
        /// </summary>
        /// <param name="name">Name of the Xml Element/Key</param>
        /// <returns></returns>
        public static string GetValue(string name)
        {
            // Returns null when the root is not Data or has no child of that name; a missing file
            // makes File.ReadAllText throw instead.
            string strValue = null;

            var xDoc = new XmlDocument();
            string decryptFileString = Cryptography.Decrypt(File.ReadAllText(LicenseFilePath));
            xDoc.LoadXml(decryptFileString);

            if (xDoc.SelectNodes("/Data") != null)
            {
                var nodeList = xDoc.SelectNodes("/Data");

                // nodeList[0][name] is the XmlElement indexer, giving the first child element with
                // exactly that name.
                if (nodeList != null && (nodeList.Count > 0 && nodeList[0] != null && nodeList[0][name] != null))
                {
                    strValue = nodeList[0][name].InnerText;
                }
            }

            return strValue;
        }

        /// <summary>
        ///     Function for removing an XML key from an XML document.
        /// </summary>
        /// <param name="name">Key name</param>
        public static void RemoveValue(string name)
        {

            // Unlike SetValue, the file is not created first, so it must already exist here.
            var fInfo = new FileInfo(LicenseFilePath);
            // Remove file attributes, to allow us to write a new file
            fInfo.Attributes &= ~FileAttributes.Hidden; // Remove Hidden flag
            fInfo.Attributes &= ~FileAttributes.System;   // Remove System flag

            var xDoc = new XmlDocument();

            var decryptFileString = Cryptography.Decrypt(File.ReadAllText(LicenseFilePath));
            xDoc.LoadXml(decryptFileString);    // Load the decrypted license file into the XmlDocument
            if (xDoc.DocumentElement != null)
            {
                XmlNode oldElem = xDoc.DocumentElement.SelectSingleNode(name);    // Find already old element in xml file if any, to be removed
                if (oldElem != null)
                {
                    // Only the first element with that name is removed; any later duplicates stay.
                    xDoc.DocumentElement.RemoveChild(oldElem);
                }
            }
            var encryptedFileString = Cryptography.Encrypt(xDoc.OuterXml, true);
            var sw = new StreamWriter(LicenseFilePath);
            // Write Xml file with the encrypted file content using the Writer (sw) object
            sw.Write(encryptedFileString);
            sw.Close();

            fInfo.Attributes |= FileAttributes.Hidden; // Add Hidden flag
            fInfo.Attributes |= FileAttributes.System; // Add System flag
        }
        
    }
}
