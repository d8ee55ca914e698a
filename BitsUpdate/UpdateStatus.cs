/*
 * Keeps the next version and BITS job id in an XML file inside a given directory. Load binds an
 * instance to that file's path and fills both properties only if the file exists; Save writes them
 * back to the same path, so call Save on an instance obtained from Load.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace TeltaTia.BitsUpdate
{
    /// <summary>
    /// The local state of an update, kept as UpdateStatus.xml in the update directory: the version
    /// being downloaded and the BITS job that downloads it.
    /// </summary>
    public class UpdateStatus
    {
        public const string FILE_NAME = "UpdateStatus.xml";

        private string _filePath;

        public Version NextVersion { get; set; }

        public Guid BitsJobId { get; set; }

        public static UpdateStatus Load(string directory)
        {
            UpdateStatus status = new UpdateStatus { _filePath = Path.Combine(directory, FILE_NAME) };
            if (File.Exists(status._filePath))
            {
                XElement root = XElement.Load(status._filePath);
                string nextVersion = (string)root.Element("NextVersion");
                // An empty element means no pending version, matching the empty string Save writes
                // for a null NextVersion.
                status.NextVersion = string.IsNullOrEmpty(nextVersion) ? null : new Version(nextVersion);
                status.BitsJobId = new Guid((string)root.Element("BitsJobId"));
            }
            return status;
        }

        public void Save()
        {
            // Creates the directory first, so saving into a new update directory does not fail.
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            new XElement("UpdateStatus",
                new XElement("NextVersion", NextVersion == null ? string.Empty : NextVersion.ToString()),
                new XElement("BitsJobId", BitsJobId.ToString())).Save(_filePath);
        }
    }
}
