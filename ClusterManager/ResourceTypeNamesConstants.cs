/*
 * Maps between the display names of twenty built-in cluster resource types and members of
 * WindowsResourcetype, in both directions. ConvertToWindowsResourceType compares the lowercased
 * input with each lowercased constant in turn and returns the first match, or CustomUser when none
 * matches. ConvertToResourcetypeName switches on the enum and returns the matching constant, or
 * the caller's default for any member without a case. For the twenty named types the two methods
 * are inverses apart from letter case.
 */
using System;

namespace TeltaTia.ClusterManager
{
    /// <summary>
    /// Every name is a const field, so its text is compiled into each referencing assembly, and
    /// changing one means rebuilding those callers. Each name needs a matching branch in
    /// ConvertToWindowsResourceType and a case in ConvertToResourcetypeName. Without the branch the
    /// name maps to CustomUser, and without the case the member maps to the default.
    /// </summary>
    public static class ResourceTypeNamesConstants
    {
        /// <summary>
        /// Distributed file system.
        /// </summary>
        public const string ResourcetypeDistributedFileSystem = "Distributed File System";
        /// <summary>
        /// Distributed transaction coordinator (DTC).
        /// </summary>
        public const string ResourcetypeDtc = "Distributed Transaction Coordinator";
        /// <summary>
        /// Dynamic Host Configuration Protocol (DHCP) service.
        /// </summary>
        public const string ResourcetypeDhcpService = "DHCP Service";
        /// <summary>
        /// File server.
        /// </summary>
        public const string ResourcetypeFileServer = "File Server";
        /// <summary>
        /// File share witness.
        /// </summary>
        public const string ResourcetypeFilesShareWitness = "File Share Witness";
        /// <summary>
        /// Generic application.
        /// </summary>
        public const string ResourcetypeGenericApplication = "Generic Application";
        /// <summary>
        /// Generic script.
        /// </summary>
        public const string ResourcetypeGenericScript = "Generic Script";
        /// <summary>
        /// Generic service.
        /// </summary>
        public const string ResourcetypeGenericService = "Generic Service";
        /// <summary>
        /// Internet Protocol version 4 (IPv4) address.
        /// </summary>
        public const string ResourcetypeIpAdress = "IP Address";
        /// <summary>
        /// IPv6 address.
        /// </summary>
        public const string ResourcetypeIpv6Adress = "IPv6 Address";
        /// <summary>
        /// IPv6 tunnel address.
        /// </summary>
        public const string ResourcetypeIpv6TunnelAdress = "IPv6 Tunnel Address";
        /// <summary>
        /// iSNS.
        /// </summary>
        public const string ResourcetypeIsns = "Microsoft iSNS";
        /// <summary>
        /// Message Queuing service.
        /// </summary>
        public const string ResourcetypeMsmq = "MSMQ";
        /// <summary>
        /// Message Queuing Trigger service.
        /// </summary>
        public const string ResourcetypeMsmqTriggers = "MSMQTriggers";
        /// <summary>
        /// Network name.
        /// </summary>
        public const string ResourcetypeNetworkName = "Network Name";
        /// <summary>
        /// Network file share resource.
        /// </summary>
        public const string ResourcetypeNfsShare = "NFS Share";
        /// <summary>
        /// Physical disk (physical disk drive that is accessible by multiple servers).
        /// </summary>
        public const string ResourcetypePhysicalDisk = "Physical Disk";
        /// <summary>
        /// Print spooler.
        /// </summary>
        public const string ResourcetypePrintSpooler = "Print Spooler";
        /// <summary>
        /// Volume Shadow Copy Service task.
        /// </summary>
        public const string ResourcetypeVolumeShadowCopy = "Volume Shadow Copy Service Task";
        /// <summary>
        /// Windows Internet Service (WINS).
        /// </summary>
        public const string ResourcetypeWinsService = "WINS Service";
        /// <summary>
        /// Convert string to element of WindowsResourcetype enumeration
        /// </summary>
        /// <param name="value">Value for search</param>
        /// <returns>Element of WindowsResourcetype</returns>
        public static WindowsResourcetype ConvertToWindowsResourceType(string value)
        {
            // Matching ignores case by lowering both sides, and value is lowered again for each
            // branch it passes. A null value throws NullReferenceException at the first ToLower.
            // Example: "physical disk" and "PHYSICAL DISK" both reach the PhysicalDisk branch, but
            // "PhysicalDisk" without the space matches nothing and ends as CustomUser.
            if (value.ToLower() == ResourcetypeDistributedFileSystem.ToLower())
            {
                return WindowsResourcetype.DistributedFileSystem;
            }
            else if (value.ToLower() == ResourcetypeDtc.ToLower())
            {                
                // Matched by the full name only; "DTC" alone falls through to CustomUser.
                return WindowsResourcetype.Dtc;
            }
            else if (value.ToLower() == ResourcetypeDhcpService.ToLower())
            {
                return WindowsResourcetype.DhcpService;
            }
            else if (value.ToLower() == ResourcetypeFileServer.ToLower())
            {
                return WindowsResourcetype.FileServer;
            }
            else if (value.ToLower() == ResourcetypeFilesShareWitness.ToLower())
            {
                return WindowsResourcetype.FilesShareWitness;
            }
            else if (value.ToLower() == ResourcetypeGenericApplication.ToLower())
            {
                return WindowsResourcetype.GenericApplication;
            }
            else if (value.ToLower() == ResourcetypeGenericScript.ToLower())
            {
                return WindowsResourcetype.GenericScript;
            }
            else if (value.ToLower() == ResourcetypeGenericService.ToLower())
            {
                return WindowsResourcetype.GenericService;
            }
            else if (value.ToLower() == ResourcetypeIpAdress.ToLower())
            {
                // Whole-string equality keeps "IP Address", "IPv6 Address" and "IPv6 Tunnel
                // Address" apart, so branch order cannot let one shadow another.
                return WindowsResourcetype.IpAdress;
            }
            else if (value.ToLower() == ResourcetypeIpv6Adress.ToLower())
            {
                return WindowsResourcetype.Ipv6Adress;
            }
            else if (value.ToLower() == ResourcetypeIpv6TunnelAdress.ToLower())
            {
                return WindowsResourcetype.Ipv6TunnelAdress;
            }
            else if (value.ToLower() == ResourcetypeIsns.ToLower())
            {
                // The name includes the "Microsoft " prefix; "iSNS" alone does not match.
                return WindowsResourcetype.Isns;
            }
            else if (value.ToLower() == ResourcetypeMsmq.ToLower())
            {
                return WindowsResourcetype.Msmq;
            }
            else if (value.ToLower() == ResourcetypeMsmqTriggers.ToLower())
            {
                // MSMQ and MSMQTriggers are distinct whole names, so "msmqtriggers" reaches this
                // branch, not the Msmq branch above.
                return WindowsResourcetype.MsmqTriggers;
            }
            else if (value.ToLower() == ResourcetypeNetworkName.ToLower())
            {
                return WindowsResourcetype.NetworkName;
            }
            else if (value.ToLower() == ResourcetypeNfsShare.ToLower())
            {
                return WindowsResourcetype.NfsShare;
            }
            else if (value.ToLower() == ResourcetypePhysicalDisk.ToLower())
            {
                return WindowsResourcetype.PhysicalDisk;
            }
            else if (value.ToLower() == ResourcetypePrintSpooler.ToLower())
            {
                return WindowsResourcetype.PrintSpooler;
            }
            else if (value.ToLower() == ResourcetypeVolumeShadowCopy.ToLower())
            {
                // Matches only the full text "Volume Shadow Copy Service Task".
                return WindowsResourcetype.VolumeShadowCopy;
            }
            else if (value.ToLower() == ResourcetypeWinsService.ToLower())
            {
                return WindowsResourcetype.WinsService;
            }
            // Any other string, including an empty one, yields CustomUser. The result therefore
            // does not distinguish a custom resource type from a misspelled built-in name.
            return WindowsResourcetype.CustomUser;             
        }

        /// <summary>
        /// Convert element of WindowsResourcetype enumeration to string
        /// </summary>
        /// <param name="restype">Element WindowsResourcetype enumeration</param>
        /// <param name="defaultvalue">Default string value if type no found</param>
        /// <returns>String representation</returns>
        public static string ConvertToResourcetypeName(WindowsResourcetype restype,
                                                        string defaultvalue)
        {
            // Returns each name in its constant's casing, so
            // ConvertToResourcetypeName(ConvertToWindowsResourceType("dhcp service"), d) gives
            // "DHCP Service" whatever d is.
            switch (restype)
            {
                case WindowsResourcetype.DistributedFileSystem:
                    return ResourcetypeDistributedFileSystem;
                case WindowsResourcetype.Dtc:
                    return ResourcetypeDtc;
                case WindowsResourcetype.DhcpService:
                    return ResourcetypeDhcpService;
                case WindowsResourcetype.FileServer:
                    return ResourcetypeFileServer;
                case WindowsResourcetype.FilesShareWitness:
                    return ResourcetypeFilesShareWitness;
                case WindowsResourcetype.GenericApplication:
                    return ResourcetypeGenericApplication;
                case WindowsResourcetype.GenericScript:
                    return ResourcetypeGenericScript;
                case WindowsResourcetype.GenericService:
                    return ResourcetypeGenericService;
                case WindowsResourcetype.IpAdress:
                    return ResourcetypeIpAdress;
                case WindowsResourcetype.Ipv6Adress:
                    return ResourcetypeIpv6Adress;
                case WindowsResourcetype.Ipv6TunnelAdress:
                    return ResourcetypeIpv6TunnelAdress;
                case WindowsResourcetype.Isns:
                    return ResourcetypeIsns;
                case WindowsResourcetype.Msmq:
                    return ResourcetypeMsmq;
                case WindowsResourcetype.MsmqTriggers:
                    return ResourcetypeMsmqTriggers;
                case WindowsResourcetype.NetworkName:
                    return ResourcetypeNetworkName;
                case WindowsResourcetype.NfsShare:
                    return ResourcetypeNfsShare;
                case WindowsResourcetype.PhysicalDisk:
                    return ResourcetypePhysicalDisk;
                case WindowsResourcetype.PrintSpooler:
                    return ResourcetypePrintSpooler;
                case WindowsResourcetype.VolumeShadowCopy:
                    return ResourcetypeVolumeShadowCopy;
                case WindowsResourcetype.WinsService:
                    return ResourcetypeWinsService;
            }
            // Reached for CustomUser and for any enum value without a case, including integers
            // cast to WindowsResourcetype. Example: "My Type" converts to CustomUser, and this
            // line returns defaultvalue, so a custom name survives a round trip only when it is
            // passed as the default.
            return defaultvalue;
        }
    }
}
