/*
 * Reads each service item's license from its repository database, checks it through
 * RequestLicenseDialog.CheckLicense against the instance's full name, this machine's OS serial
 * number and the update revision, and copies the license type and dates from the license XML onto
 * the item. The OS serial number is read from WMI once and then served from a static field.
 * UpdateGrdMenu moves itself to the UI thread and enables the menu rows up to a step.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Management;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using TeltaTia.Forms;

namespace TeltaTia
{
    /// <summary>
    /// The licenses of the services, read from each service's repository database.
    /// </summary>
    public partial class MainForm
    {
        /// <summary>
        /// Null means not read yet; empty means the read failed or WMI returned nothing.
        /// </summary>
        private static string _serverOSSerialNumber;

        /// <summary>
        /// This machine's OS serial number, as WMI's Win32_OperatingSystem gives it; empty when WMI
        /// cannot be read.
        /// </summary>
        public static string ServerOSSerialNumber
        {
            get
            {
                if (_serverOSSerialNumber == null)
                {
                    // Set before the query, so a failing read leaves it empty and later calls do
                    // not query WMI again.
                    _serverOSSerialNumber = string.Empty;
                    try
                    {
                        ManagementScope scope = new ManagementScope(@"\\.\root\CIMV2", new ConnectionOptions());
                        scope.Connect();
                        ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, new ObjectQuery("SELECT * FROM Win32_OperatingSystem"));
                        // With several results the last one wins.
                        foreach (ManagementObject os in searcher.Get())
                            _serverOSSerialNumber = Convert.ToString(os["SerialNumber"]);
                    }
                    catch (Exception e)
                    {
                        FileTraceListener.WriteLineWarning("Reading the OS serial number failed: {0}", e.Message);
                    }
                }
                return _serverOSSerialNumber;
            }
        }

        /// <summary>
        /// Revision of the update found on the update server; 0 while none was found.
        /// </summary>
        public static int UpdateVersionRevision { get; set; }

        /// <summary>
        /// The program assembly's public key, against which license signatures are verified.
        /// </summary>
        public static byte[] assemblyPublicKey = typeof(MainForm).Assembly.GetName().GetPublicKey() ?? new byte[0];

        /// <summary>
        /// Reads each item's License row from its repository and checks it.
        /// </summary>
        public void LoadLicenses(IEnumerable<ServiceItem> serviceItems)
        {
            // Iterates a copy, so the passed sequence may change during the loop.
            foreach (ServiceItem serviceItem in new List<ServiceItem>(serviceItems))
            {
                // Every item gets the serial number, even one skipped below for lack of a
                // connection string.
                serviceItem.ServerOSSerialNumber = ServerOSSerialNumber;
                // Items without a connection string keep their earlier license fields.
                if (string.IsNullOrEmpty(serviceItem.ConnectionString))
                    continue;

                try
                {
                    string licenseText = string.Empty;
                    using (SqlConnection cn = new SqlConnection(serviceItem.ConnectionString))
                    {
                        cn.Open();
                        using (SqlCommand cmd = new SqlCommand("select ConfigValue from tblConfiguration where ConfigName = @ConfigName and ServerID = @ServerID", cn))
                        {
                            cmd.Parameters.AddWithValue("@ConfigName", "License");
                            cmd.Parameters.AddWithValue("@ServerID", serviceItem.ServerID);
                            // The license is stored as bytes; a null, DBNull or non-binary value
                            // leaves licenseText empty, which still goes to CheckLicense.
                            byte[] value = cmd.ExecuteScalar() as byte[];
                            if (value != null)
                                licenseText = Encoding.UTF8.GetString(value);
                        }
                    }

                    serviceItem.LicenseText = licenseText;
                    serviceItem.LicenseStatus = RequestLicenseDialog.CheckLicense(ProductTypeEnum.DataCollectionService, licenseText, serviceItem.SQLServerFullName, ServerOSSerialNumber, null, UpdateVersionRevision);
                    // Reset first so a license that parses no fields shows empty values, not those
                    // of an earlier read.
                    serviceItem.LicenseType = string.Empty;
                    serviceItem.LicenseExpDate = string.Empty;
                    serviceItem.SupportExpDate = string.Empty;
                    // The XML is parsed only when the status is not None and lacks InvalidFormat;
                    // a refused but well-formed license, such as one flagged Expired, still shows
                    // its dates.
                    if (serviceItem.LicenseStatus != LicenseStatusEnum.None && !Extensions.EnumExtensions.HasFlag(serviceItem.LicenseStatus, LicenseStatusEnum.InvalidFormat))
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        // With no resolver, external DTDs and entities in the license text are not
                        // fetched.
                        xmlDoc.XmlResolver = null;
                        xmlDoc.LoadXml(licenseText);
                        XmlNode xmlNode = xmlDoc.SelectSingleNode("//License");
                        if (xmlNode != null)
                        {
                            serviceItem.LicenseType = AttributeValue(xmlNode, "Type") ?? string.Empty;
                            // LicenseExpirationDate is preferred; ExpDate is the fallback.
                            serviceItem.LicenseExpDate = AttributeValue(xmlNode, "LicenseExpirationDate") ?? AttributeValue(xmlNode, "ExpDate") ?? string.Empty;
                            serviceItem.SupportExpDate = AttributeValue(xmlNode, "SupportExpirationDate") ?? string.Empty;
                        }
                    }
                }
                catch (Exception e)
                {
                    // The item keeps whatever fields were set before the exception.
                    FileTraceListener.WriteLineError("Reading the license of '{0}' failed: {1}", serviceItem.SQLServerFullName, e.Message);
                }
            }
        }

        /// <summary>
        /// Returns null for a missing attribute so callers can chain fallbacks with ??.
        /// </summary>
        private static string AttributeValue(XmlNode xmlNode, string name)
        {
            return xmlNode.Attributes[name] == null ? null : xmlNode.Attributes[name].Value;
        }

        /// <summary>
        /// Enables the menu rows up to the given step.
        /// </summary>
        public void UpdateGrdMenu(DataGridMenuItemIndex menuItemIndex)
        {
            // Off the UI thread the call is posted asynchronously and returns at once.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<DataGridMenuItemIndex>(UpdateGrdMenu), menuItemIndex);
                return;
            }

            foreach (DataGridViewRow row in grdMenu.Rows)
            {
                DataGridMenuItem item = row.DataBoundItem as DataGridMenuItem;
                // Only enables: rows whose step is beyond menuItemIndex keep their current state.
                if (item != null && menuIndexes[item] <= menuItemIndex)
                    grdMenu.EnableRow(row);
            }
        }
    }
}
