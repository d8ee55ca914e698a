using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using System.Xml;
using TeltaTia.Extensions;

namespace TeltaTia.Forms
{
    /// <summary>
    /// Writes a license request file for one server into LicenseFolderPath and takes the license
    /// the user pastes in reply. No license server is contacted.
    /// </summary>
    /// <remarks>
    /// A license is an XML document signed with an enveloped XML signature:
    /// &lt;License Type="" Product="" LicenseExpirationDate="" SupportExpirationDate=""&gt;
    /// &lt;Server Name="" OSSerialNumber=""/&gt; &lt;Client Name=""/&gt; &lt;Signature/&gt;
    /// &lt;/License&gt;. ExpDate is read when LicenseExpirationDate is missing; no expiry date
    /// means a perpetual license, and support then ends with the license.
    /// </remarks>
    public class RequestLicenseDialog : Form
    {
        /// <summary>
        /// The revision of an update counts the days since this date.
        /// </summary>
        private static readonly DateTime RevisionBaseDate = new DateTime(2000, 1, 1);

        private static readonly Dictionary<LicenseStatusEnum, string> StatusMessages = new Dictionary<LicenseStatusEnum, string>
        {
            { LicenseStatusEnum.InvalidFormat, "The license is not a well-formed license document." },
            { LicenseStatusEnum.InvalidProduct, "The license is for another product." },
            { LicenseStatusEnum.InvalidServer, "The license is for another SQL Server instance." },
            { LicenseStatusEnum.InvalidOSSerialNumber, "The license is for a server with another OS serial number." },
            { LicenseStatusEnum.Expired, "The license has expired." },
            { LicenseStatusEnum.SupportRevisionExpired, "The license support ended before this update was released." },
            { LicenseStatusEnum.InvalidSignature, "The license signature cannot be verified." }
        };

        private ProductTypeEnum _productType;
        private Label lblServer;
        private Label lblRequest;
        private TextBox txtLicense;
        private Button btnOK;
        private Button btnCancel;

        public string ServerNetBIOSName { get; set; }
        public string LicenseFolderPath { get; set; }
        public byte[] AssemblyPublicKey { get; set; }

        public string LicenseText
        {
            get { return txtLicense.Text; }
        }

        public RequestLicenseDialog(ProductTypeEnum productType)
        {
            _productType = productType;
            this.Text = "Request License";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(480, 340);

            lblServer = new Label { Name = "lblServer", Location = new Point(10, 10), AutoSize = true };
            lblRequest = new Label { Name = "lblRequest", Location = new Point(10, 30), Size = new Size(460, 60) };
            Label lblLicense = new Label { Text = "Paste the license you receive below:", Location = new Point(10, 95), AutoSize = true };
            txtLicense = new TextBox { Name = "txtLicense", Location = new Point(10, 115), Size = new Size(460, 180), Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, AcceptsReturn = true };
            btnOK = new Button { Name = "btnOK", Text = "OK", Location = new Point(314, 305) };
            btnCancel = new Button { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(395, 305) };
            btnOK.Click += new EventHandler(btnOK_Click);

            this.Controls.AddRange(new Control[] { lblServer, lblRequest, lblLicense, txtLicense, btnOK, btnCancel });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
            this.Load += new EventHandler(RequestLicenseDialog_Load);
        }

        private void RequestLicenseDialog_Load(object sender, EventArgs e)
        {
            lblServer.Text = string.Format("SQL Server instance: {0}", ServerNetBIOSName);
            try
            {
                string requestFilePath = WriteRequestFile();
                lblRequest.Text = string.Format("A license request was written to:{0}{1}{0}Send it to your vendor.", Environment.NewLine, requestFilePath);
            }
            catch (Exception ex)
            {
                using (new CenterDialog(this))
                {
                    MessageBox.Show(string.Format("Can't write the license request file.{0}Exception:{1}", Environment.NewLine, ex.Message),
                        "Request License", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
        }

        private string WriteRequestFile()
        {
            string fileName = string.Format(LicensesUserControl.RequestLicenseFileNameTemplate, ServerNetBIOSName, Environment.MachineName.ToUpper()).Replace("\\", "#");
            string requestFilePath = Path.Combine(LicenseFolderPath, fileName);
            using (XmlWriter writer = XmlWriter.Create(requestFilePath, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("LicenseRequest");
                writer.WriteAttributeString("Product", _productType.ToString());
                writer.WriteStartElement("Server");
                writer.WriteAttributeString("Name", ServerNetBIOSName);
                writer.WriteAttributeString("OSSerialNumber", MainForm.ServerOSSerialNumber);
                writer.WriteEndElement();
                writer.WriteStartElement("Client");
                writer.WriteAttributeString("Name", Environment.MachineName);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return requestFilePath;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // An empty text closes the dialog; the caller treats it like a cancel. Support against
            // a pending update is left to the caller's own check.
            if (!string.IsNullOrEmpty(LicenseText))
            {
                LicenseStatusEnum status = CheckLicense(_productType, LicenseText, ServerNetBIOSName, MainForm.ServerOSSerialNumber, AssemblyPublicKey, 0);
                if (!EnumExtensions.HasFlag(status, LicenseStatusEnum.Valid))
                {
                    using (new CenterDialog(this))
                    {
                        MessageBox.Show(GetLicenseStatusMessage(status), "Check License", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    return;
                }
            }
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Checks, in this order: well-formed license, product, server, OS serial number, expiry,
        /// support against the update's revision, and the XML signature against publicKey (the
        /// program assembly's public key when null). A malformed license gives InvalidFormat
        /// alone; otherwise every check adds its flag when it fails, Complete is added, and Valid
        /// only when none failed. An empty text gives None.
        /// </summary>
        public static LicenseStatusEnum CheckLicense(ProductTypeEnum productType, string licenseText, string sqlServerFullName, string serverOSSerialNumber, byte[] publicKey, int updateVersionRevision)
        {
            if (string.IsNullOrEmpty(licenseText))
                return LicenseStatusEnum.None;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            // The signature covers the text as signed, whitespace included.
            xmlDoc.PreserveWhitespace = true;
            XmlElement license;
            XmlElement server;
            DateTime? licenseExpDate;
            DateTime? supportExpDate;
            try
            {
                xmlDoc.LoadXml(licenseText);
                license = xmlDoc.DocumentElement;
                server = license.SelectSingleNode("Server") as XmlElement;
                if (license.Name != "License" || server == null)
                    return LicenseStatusEnum.InvalidFormat;
                licenseExpDate = ReadDate(license, "LicenseExpirationDate") ?? ReadDate(license, "ExpDate");
                supportExpDate = ReadDate(license, "SupportExpirationDate") ?? licenseExpDate;
            }
            catch (Exception)
            {
                return LicenseStatusEnum.InvalidFormat;
            }

            LicenseStatusEnum status = LicenseStatusEnum.None;
            if (license.GetAttribute("Product") != productType.ToString())
                status |= LicenseStatusEnum.InvalidProduct;
            if (!string.Equals(server.GetAttribute("Name"), sqlServerFullName, StringComparison.OrdinalIgnoreCase))
                status |= LicenseStatusEnum.InvalidServer;
            if (!string.Equals(server.GetAttribute("OSSerialNumber"), serverOSSerialNumber ?? string.Empty, StringComparison.OrdinalIgnoreCase))
                status |= LicenseStatusEnum.InvalidOSSerialNumber;
            if (licenseExpDate.HasValue && licenseExpDate.Value.Date < DateTime.Today)
                status |= LicenseStatusEnum.Expired;
            if (supportExpDate.HasValue && supportExpDate.Value.Date < RevisionBaseDate.AddDays(updateVersionRevision))
                status |= LicenseStatusEnum.SupportRevisionExpired;
            if (!CheckSignature(xmlDoc, publicKey ?? typeof(RequestLicenseDialog).Assembly.GetName().GetPublicKey()))
                status |= LicenseStatusEnum.InvalidSignature;
            return status == LicenseStatusEnum.None ? LicenseStatusEnum.Valid | LicenseStatusEnum.Complete : status | LicenseStatusEnum.Complete;
        }

        /// <summary>
        /// Null when the attribute is missing; a value that is no date throws.
        /// </summary>
        private static DateTime? ReadDate(XmlElement element, string attributeName)
        {
            XmlAttribute attribute = element.Attributes[attributeName];
            if (attribute == null)
                return null;
            return DateTime.Parse(attribute.Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True only for one enveloped signature over the whole document that verifies with the
        /// RSA key of a strong-name public key (a 12-byte header, then a CryptoAPI key blob).
        /// </summary>
        private static bool CheckSignature(XmlDocument xmlDoc, byte[] publicKey)
        {
            if (publicKey == null || publicKey.Length <= 12)
                return false;
            XmlNodeList signatures = xmlDoc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (signatures.Count != 1)
                return false;
            try
            {
                SignedXml signedXml = new SignedXml(xmlDoc);
                signedXml.LoadXml((XmlElement)signatures[0]);
                bool wholeDocument = false;
                foreach (Reference reference in signedXml.SignedInfo.References)
                {
                    wholeDocument |= reference.Uri == string.Empty;
                }
                byte[] keyBlob = new byte[publicKey.Length - 12];
                Array.Copy(publicKey, 12, keyBlob, 0, keyBlob.Length);
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.ImportCspBlob(keyBlob);
                    return wholeDocument && signedXml.CheckSignature(rsa);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Why a status is refused: one line per failed check, in the order of the checks.
        /// </summary>
        public static string GetLicenseStatusMessage(LicenseStatusEnum status)
        {
            if (status == LicenseStatusEnum.None)
                return "There is no license.";
            if (EnumExtensions.HasFlag(status, LicenseStatusEnum.Valid))
                return "The license is valid.";
            List<string> messages = new List<string>();
            foreach (LicenseStatusEnum reason in Enum.GetValues(typeof(LicenseStatusEnum)))
            {
                string message;
                if (StatusMessages.TryGetValue(reason, out message) && EnumExtensions.HasFlag(status, reason))
                    messages.Add(message);
            }
            return string.Join(Environment.NewLine, messages);
        }
    }
}
