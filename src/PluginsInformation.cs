namespace Torritix.SupportAssist.Client.ServiceRegistry
{
    /// <summary>
    /// Information on the plugins that the framework loads
    /// </summary>
    public static class PluginsInformation
    {
        /// <summary>
        /// Thumbprints of the certificates trusted to sign plugins; no plugin here is signed
        /// </summary>
        public static readonly string[] CertificateHash = System.Array.Empty<string>();
    }
}
