namespace TeltaTia
{
    #region Enums

    /// <summary>
    /// The result of RequestLicenseDialog.CheckLicense. None means no license; a refused license
    /// carries one flag per failed check, and Complete once every check has run.
    /// </summary>
    [System.Flags]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum LicenseStatusEnum
    {
        None = 0,
        Valid = 1,
        Complete = 2,
        InvalidFormat = 4,
        InvalidProduct = 8,
        InvalidServer = 16,
        InvalidOSSerialNumber = 32,
        Expired = 64,
        SupportRevisionExpired = 128,
        InvalidSignature = 256
    };

    #endregion Enums
}
