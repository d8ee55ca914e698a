namespace TeltaTia
{
    #region Enums

    /// <summary>
    /// The product a license is for; the name is written into license requests and read back
    /// from licenses.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum ProductTypeEnum
    {
        DataCollectionService = 1
    };

    #endregion Enums
}
