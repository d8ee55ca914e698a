namespace TeltaTia.BitsUpdate
{
    /// <summary>
    /// The update manifest read by BitsUpdater: the version offered and the URL of its archive
    /// (absolute, or relative to the manifest).
    /// </summary>
    public class XmlUpdateManifest
    {
        public string Version { get; set; }

        public string Url { get; set; }
    }
}
