/*
 * Holds per-user settings and persists them as XML in UserSettings.xml under the application's
 * base folder. Each property setter compares the new value with the stored one and, only when it
 * differs and WriteOnEveryChange is true, rewrites the whole file through Write. Read loads the
 * file, passes it through UpdateToCurrentVersion, deserializes it and stamps the running
 * application version; when no file exists or an exception is raised early it hands back a default
 * instance. Because the constructor leaves WriteOnEveryChange true, the serializer's property
 * assignments during Read also go through these setters.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;
using TeltaTia.ClusterManager;


namespace TeltaTia.Helpers
{
    [XmlRoot("UserSettings")]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class UserSettings
    {
        [XmlIgnore]
        public const string FILE_NAME = "UserSettings.xml";
        private string _Version = string.Empty;

        [XmlElement]
        public string Version
        {
            get { return _Version; }
            set
            {
                if (!Equals(_Version, value))
                {
                    _Version = value;

                    if (WriteOnEveryChange)
                    {
                        TeltaTia.Helpers.UserSettings.Write(this);
                    }
                }
            }
        }

        private string _LastServer = string.Empty;

        [XmlElement]
        public string LastServer
        {
            get { return _LastServer; }
            set
            {
                if (!Equals(_LastServer, value))
                {
                    _LastServer = value;

                    if (WriteOnEveryChange)
                    {
                        TeltaTia.Helpers.UserSettings.Write(this);
                    }
                }
            }
        }

        /// <summary>
        /// Starts at None, meaning no menu entry has been recorded yet.
        /// </summary>
        private DataGridMenuItemIndex _LastMenuStep = DataGridMenuItemIndex.None;

        [XmlElement]
        public DataGridMenuItemIndex LastMenuStep
        {
            get { return _LastMenuStep; }
            set
            {
                if (!Equals(_LastMenuStep, value))
                {
                    _LastMenuStep = value;

                    if (WriteOnEveryChange)
                    {
                        TeltaTia.Helpers.UserSettings.Write(this);
                    }
                }
            }
        }

        private bool _ShowAllServices = false;

        [XmlElement]
        public bool ShowAllServices
        {
            get { return _ShowAllServices; }
            set
            {
                if (!Equals(_ShowAllServices, value))
                {
                    _ShowAllServices = value;

                    if (WriteOnEveryChange)
                    {
                        TeltaTia.Helpers.UserSettings.Write(this);
                    }
                }
            }
        }

        [XmlIgnore]
        public static string UserSettingsFilePath
        {
            get
            {
                return string.Format(@"{0}\{1}", TeltaTia.MainForm.BaseFolder, FILE_NAME);
            }
        }

        /// <summary>
        /// Not serialized, so every instance, including one built by the deserializer, starts with
        /// the value the constructor gives it.
        /// </summary>
        [XmlIgnore]
        public bool WriteOnEveryChange { get; set; }

        public UserSettings()
        {
            // Version is assigned while WriteOnEveryChange still holds its default false, so
            // building an instance writes nothing; the flag is switched on only afterwards.
            Version = TeltaTia.MainForm.AppVersion.ToString();
            WriteOnEveryChange = true;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static bool Read(out UserSettings userSettings)
        {
            userSettings = null;

            try
            {
                Version version = null;

                string filePath = UserSettingsFilePath;

                if (File.Exists(filePath))
                {
                    // read its content
                    XmlDocument doc = new XmlDocument();
                    // With no resolver the loader resolves no external DTDs or entities.
                    doc.XmlResolver = null;
                    doc.Load(filePath);

                    XmlNode verNode = doc.SelectSingleNode("//Version");
                    if (verNode == null)
                    {
                        version = new Version(Int32.MaxValue, Int32.MaxValue);
                    }
                    else
                    {
                        // Version text that System.Version cannot parse throws here, and the catch
                        // below sends it down the default-instance path.
                        version = new Version(verNode.InnerText);
                    }

                    // go update itself to the latest version
                    string xml = UpdateToCurrentVersion(version, doc);

                    XmlSerializer xs = new XmlSerializer(typeof(UserSettings));

                    // simple directive to ignore any unknown fields in the input file
                    // which will allow you to use old config files
                    xs.UnknownAttribute += delegate { };
                    xs.UnknownElement += delegate { };
                    xs.UnknownNode += delegate { };

                    using (StringReader reader = new StringReader(xml))
                    {
                        userSettings = (UserSettings)xs.Deserialize(reader);
                    }

                    if (userSettings == null)
                    {
                        return true;
                    }

                    version = new Version(userSettings.Version);
                    userSettings.Version = TeltaTia.MainForm.AppVersion.ToString();
                }
            }
            catch
            { }

            // Returns true when a file was found and deserialized; the out value is null only when
            // the deserializer returned null (the early return above).
            bool wasRead = (userSettings != null);

            // A missing file, or an exception raised before deserialization finishes, leaves the
            // caller with a fresh default instance and a false result.
            if (userSettings == null)
            {
                userSettings = new UserSettings();
            }

            return wasRead;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static bool Write(UserSettings userSettings)
        {
            try
            {
                string settingFilePath = UserSettingsFilePath;
                // Truncate replaces an existing file's content and Create makes a new one; any
                // exception, such as a locked file or a missing folder, is swallowed and reported
                // as false.
                if (!string.IsNullOrEmpty(settingFilePath))
                {
                    // create an object to serialize it
                    XmlSerializer xs = new XmlSerializer(typeof(UserSettings));

                    // serialize an object into the file
                    using (FileStream fs = new FileStream(settingFilePath, File.Exists(settingFilePath) ? FileMode.Truncate : FileMode.Create))
                    {
                        xs.Serialize(fs, userSettings);
                    }

                    return true;
                }
            }
            catch
            { }

            return false;
        }

        /// <summary>
        /// Returns the loaded document's XML as it stands, whatever version is passed.
        /// </summary>
        private static string UpdateToCurrentVersion(Version version, XmlDocument xmlDoc)
        {
            return xmlDoc.OuterXml;
        }
    }
}
