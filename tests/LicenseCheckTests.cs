/*
 * Tests RequestLicenseDialog.CheckLicense on license XML from License(), where one attribute at a
 * time differs from what Check expects, and tests GetLicenseStatusMessage on the flags that come
 * back. A well-formed license gets Complete plus one flag for each check it fails. In every
 * well-formed case here that includes InvalidSignature. Text that cannot be read as a license gets
 * InvalidFormat alone, and empty text gets None.
 */
using System;
using System.Linq;
using TeltaTia.Forms;
using Xunit;
using S = TeltaTia.LicenseStatusEnum;

namespace TeltaTia.Tests
{
    /// <summary>
    /// Licenses are checked as the Licenses page checks them. None of them is signed by the maker,
    /// so none is valid.
    /// </summary>
    public class LicenseCheckTests
    {
        private const string Server = @"HOST\INST";
        private const string Serial = "00330-80000-00000-AA123";
        private const string DsigSignature = "<Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo><CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315\" /><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#rsa-sha1\" /><Reference URI=\"\"><Transforms><Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\" /></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\" /><DigestValue>AAAA</DigestValue></Reference></SignedInfo><SignatureValue>AAAA</SignatureValue></Signature>";

        /// <summary>
        /// The defaults match the product, server and serial that Check expects. dates is placed as
        /// raw attribute text in the License tag, and signature as a child element after Client.
        /// </summary>
        private static string License(string product = "DataCollectionService", string server = Server, string serial = Serial,
            string dates = "LicenseExpirationDate=\"2099-12-31\"", string signature = "")
        {
            // Arguments 0 to 4 are product, server name, serial, date attributes and signature, in
            // that order.
            return string.Format("<License Type=\"Standard\" Product=\"{0}\" {3}><Server Name=\"{1}\" OSSerialNumber=\"{2}\" /><Client Name=\"CLIENT\" />{4}</License>",
                product, server, serial, dates, signature);
        }

        /// <summary>As LicensesUserControl.CheckLicense calls it.</summary>
        private static S Check(string licenseText, int updateVersionRevision = 0)
        {
            return RequestLicenseDialog.CheckLicense(ProductTypeEnum.DataCollectionService, licenseText, Server, Serial, null, updateVersionRevision);
        }

        /// <summary>An update's revision counts days since 1 January 2000.</summary>
        private static int Revision(string day)
        {
            // Counts whole days from the base day, so two days in a row give revisions that differ
            // by one. That step of one is what the support cases below rely on.
            return (int)(DateTime.Parse(day) - new DateTime(2000, 1, 1)).TotalDays;
        }

        private static string Date(DateTime day)
        {
            // Writes days in the same year-month-day form as the fixed date attributes used in
            // these licenses.
            return day.ToString("yyyy-MM-dd");
        }

        [Fact]
        public void EachFailedCheckAddsItsFlag()
        {
            // Each case changes one thing from a license that would pass. Revision 0 is used where
            // support is not under test.
            var cases = new (string text, int revision, S reason)[]
            {
                (License(product: "OtherProduct"), 0, S.InvalidProduct),
                (License(server: @"HOST\OTHER"), 0, S.InvalidServer),
                (License(serial: "00330-80000-00000-ZZ999"), 0, S.InvalidOSSerialNumber),
                (License(dates: "ExpDate=\"" + Date(DateTime.Today.AddDays(-1)) + "\""), 0, S.Expired),
                (License(dates: "SupportExpirationDate=\"2020-06-30\""), Revision("2020-07-01"), S.SupportRevisionExpired),
                // Without a support date, support ends with the license.
                (License(dates: "LicenseExpirationDate=\"2099-12-31\""), Revision("2100-01-01"), S.SupportRevisionExpired),
            };
            foreach (var c in cases)
            {
                // Exact equality means the case's own flag and the signature flag are the only
                // failures.
                Assert.Equal(S.Complete | c.reason | S.InvalidSignature, Check(c.text, c.revision));
            }
        }

        [Fact]
        public void MalformedLicenseIsRefusedBeforeTheOtherChecks()
        {
            // The texts are: not XML, a License element with no Server or Client, a root element
            // other than License, and a date that cannot be parsed.
            foreach (string text in new[] { "not xml", "<License Product=\"DataCollectionService\" />", "<Request><Server Name=\"HOST\\INST\" /></Request>",
                License(dates: "LicenseExpirationDate=\"soon\"") })
            {
                // InvalidFormat comes without Complete, so no other check adds a flag once the
                // text cannot be read.
                Assert.Equal(S.InvalidFormat, Check(text));
            }
            // Empty text gives None, which is not InvalidFormat.
            Assert.Equal(S.None, Check(string.Empty));
        }

        [Fact]
        public void WithAllElseRightTheSignatureStillRefusesTheLicense()
        {
            // The program's assembly has no public key. The test checks this first, and every
            // license below then fails only on its signature.
            byte[] programKey = typeof(MainForm).Assembly.GetName().GetPublicKey();
            Assert.True(programKey == null || programKey.Length == 0);
            string[] rightLicenses =
            {
                License(),
                License(signature: DsigSignature),
                License(server: Server.ToLower()),
                // LicenseExpirationDate wins over ExpDate.
                License(dates: "LicenseExpirationDate=\"2099-12-31\" ExpDate=\"2001-01-01\""),
                // Support up to the update's own day covers it; no dates at all is perpetual.
                License(dates: "SupportExpirationDate=\"2020-07-01\""),
                License(dates: string.Empty),
            };
            foreach (string text in rightLicenses)
            {
                // Every case uses the same update day, which equals the support date in the
                // SupportExpirationDate case.
                Assert.Equal(S.Complete | S.InvalidSignature, Check(text, Revision("2020-07-01")));
            }
        }

        [Fact]
        public void EachRefusalHasItsOwnMessage()
        {
            S[] reasons = { S.InvalidFormat, S.InvalidProduct, S.InvalidServer, S.InvalidOSSerialNumber, S.Expired, S.SupportRevisionExpired, S.InvalidSignature };
            // Each flag is combined with Complete, as CheckLicense returns it for well-formed
            // text.
            string[] messages = reasons.Select(r => RequestLicenseDialog.GetLicenseStatusMessage(r | S.Complete)).ToArray();
            Assert.All(messages, m => Assert.False(string.IsNullOrWhiteSpace(m)));
            // The extra one is the message for None. A count of eight distinct texts means all
            // seven refusals and None read differently.
            Assert.Equal(reasons.Length + 1, messages.Append(RequestLicenseDialog.GetLicenseStatusMessage(S.None)).Distinct().Count());
            // A result with two flags gives both messages joined by a newline, in flag order:
            // server first (index 2), then signature (index 6).
            Assert.Equal(messages[2] + Environment.NewLine + messages[6],
                RequestLicenseDialog.GetLicenseStatusMessage(Check(License(server: @"HOST\OTHER"))));
        }
    }
}
