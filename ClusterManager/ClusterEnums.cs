using System;
using System.Management;
using System.ServiceProcess;
using System.IO; 
using System.Configuration.Install;
using System.Configuration;
using Ionic.Zip;

namespace TeltaTia.ClusterManager
{
    #region enums

    /// <summary>
    /// Properties resources, aka Characteristics. 
    /// </summary>
    public enum CharacteristicsResource
    {
        /// <summary>
        /// Values are distinct powers of two, so several characteristics can be OR-ed into one
        /// value and tested with a bitwise AND. There is no Flags attribute, so ToString on a
        /// combined value such as 5 (Quorum | LocalQuorum) prints the number rather than the names.
        /// Unknown is 0, so it is never a useful bit test.
        /// </summary>
        Unknown = 0,

        /// <summary>
        ///Quorum = A resource is a quorum resource.
        /// </summary>
        Quorum = 1,
        /// <summary>
        ///Deleting the resource requires all nodes to be active.
        /// </summary>
        DeleteRequiresAllNodes = 2,
        /// <summary>
        /// Resource is a local quorum resource.
        /// </summary>
        LocalQuorum = 4,
         /// <summary>
        ///The resource must provide a reason with requests that change the state.The reason is logged in the event log. This flag is deprecated.
        /// </summary>
        RequiresStateChangeReason = 16,
        /// <summary>
        /// A resource can use flag to check whether it is running in a cluster, and if so, whether multiple instances of the resource are allowed to appear in the same cluster.
        /// NOTE if a resource appears in a cluster more than once, it can cause problems with deleting group resources, or other unforeseen errors.
        /// </summary>
        SingleClusterInstance = 64,
        /// <summary>
        /// Only one instance of the resource can appear in a group to which the resource belongs.
        /// You can use this flag to check whether the resource is running in a cluster, 
        /// and if so, whether multiple instances of the resource are allowed to appear in the same group.
        /// </summary>
        SingleGroupInstance = 128
    }

    /// <summary>
    /// Properties network, aka Characteristics. 
    /// </summary>
    public enum CharacteristisNetwork
    {
        /// <summary>
        /// Reserved for the system.
        /// </summary>
        Unknown = 0,
        /// <summary>
        ///Deleting the resource requires all nodes to be active.
        /// </summary>
        DeleteRequiresAllNodes = 2,
         /// <summary>
        ///The resource must provide a reason with requests that change the state.The reason is logged in the event log. This flag is deprecated.
        /// </summary>
        RequiresStateChangeReason = 16,
       /// <summary>
        /// A resource can use flag to check whether it is running in a cluster, and if so, whether multiple instances of the resource are allowed to appear in the same cluster.
        /// NOTE if a resource appears in a cluster more than once, it can cause problems with deleting group resources, or other unforeseen errors.
        /// </summary>
        SingleClusterInstance = 64,
       /// <summary>
        /// Only one instance of the resource can appear in a group to which the resource belongs.
        /// You can use this flag to check whether the resource is running in a cluster, 
        /// and if so, whether multiple instances of the resource are allowed to appear in the same group.
        /// </summary>
        SingleGroupInstance = 128
    }


    /// <summary>
    /// Properties resourcetype, aka Characteristics. 
    /// </summary>
    public enum CharacteristisResourceType
    {
        /// <summary>
        /// Same bit layout as CharacteristicsResource for the members both share (1, 2, 64, 128).
        /// Keep the numbers aligned so a value can be cast between the two enums without changing
        /// its meaning.
        /// </summary>
        Unknown=0,
        /// <summary>
        ///Quorum = A resource is a quorum resource.
        /// </summary>
       Quorum = 1,
        /// <summary>
        ///Deleting the resource requires all nodes to be active.
        /// </summary>
       DeleteRequiresAllNodes = 2,      
       /// <summary>
        /// A resource can use flag to check whether it is running in a cluster, and if so, whether multiple instances of the resource are allowed to appear in the same cluster.
        /// NOTE if a resource appears in a cluster more than once, it can cause problems with deleting group resources, or other unforeseen errors.
        /// </summary>
        SingleClusterInstance = 64,
        /// <summary>
        /// Only one instance of the resource can appear in a group to which the resource belongs.
        /// You can use this flag to check whether the resource is running in a cluster, 
        /// and if so, whether multiple instances of the resource are allowed to appear in the same group.
        /// </summary>
        SingleGroupInstance = 128
    }


    /// <summary>
    /// Describes the configuration of the device.
    /// </summary>
    public enum ConfigManagerErrorCode
    {
        /// <summary>
        /// This value is reserved for system use.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// Device is working properly.
        /// </summary>
        WorkingProperly = 0,
        /// <summary>
        /// Device is not configured correctly.
        /// </summary>
        NotConfiguredCorrectly = 1,
        /// <summary>
        /// Windows cannot load the driver for this device.
        /// </summary>
        CannotLoadDriver = 2,
        /// <summary>
        /// Driver for this device might be corrupted, or the system may be low on memory or other resources.
        /// </summary>
        DriveCorrupedOrLowMemory = 3,
        /// <summary>
        /// Device is not working properly. One of its drivers or the registry might be corrupted.
        /// </summary>
        NoWorkingProperltOrRegisterCorruped = 4,
        /// <summary>
        /// Device is not working properly. Windows cannot manage all the resources for this device.
        /// </summary>
        WindowsNotManagerResource = 5,
        /// <summary>
        /// Device is attempting to use a boot configuration that is in conflict with another device.
        /// </summary>
        BootConfigurationWithOtherDevice = 6,
        /// <summary>
        /// Unable to filter.
        /// </summary>
        CannotFilter = 7,
		/// <summary>
        /// Driver loader for the device is missing.
        /// </summary>
        DriveLoaderMissing = 8,
        /// <summary>
        /// Device is not working properly. The controlling firmware is incorrectly reporting the resources for the device.
        /// </summary>
        FirmwareIncorrectlyResource = 9,
        /// <summary>
        /// Device cannot start. 
        /// </summary>
        CannotStart = 10,
        /// <summary>
        /// Device failed.
        /// </summary>
        Failed = 11,
        /// <summary>
        /// Device cannot find enough free resources to use.
        /// </summary>
        NotEnoughFreeResources = 12,
        /// <summary>
        /// Windows cannot verify the device's resources.
        /// </summary>
        CannoVerifyNetworkResources = 13,
        /// <summary>
        /// Device cannot work properly until the computer is restarted.
        /// </summary>
        WaintingComputerRestarted = 14,
        /// <summary>
        /// Device is not working properly due to a possible re-enumeration problem.
        /// </summary>
        PossibleReenumerationProblem = 15,
        /// <summary>
        /// Windows cannot identify all of the resources that the device uses.
        /// </summary>
        CannotIdentifyAllResources = 16,
        /// <summary>
        /// Windows is attempting to use an unknown resource type.
        /// </summary>
        RequestingUnknownResource = 17,
        /// <summary>
        /// Drivers for this device must be reinstalled. 
        /// </summary>
        DriversMustbeReinstalled = 18,
        /// <summary>
        /// Failure using the VxD loader. 
        /// </summary>
        FailureVxDLoader = 19,
        /// <summary>
        /// Registry might be corrupted.
        /// </summary>
        RegisterCorrupeted = 20,
        /// <summary>
        /// System failure while removing the device. 
        /// </summary>
        SystemFailuredRemovingNetowrk = 21,
        /// <summary>
        /// Device is disabled.
        /// </summary>
        NetowrkDisabled = 22,
        /// <summary>
        /// System failure. The driver for the device is ineffective.
        /// </summary>
        SystemFailuredDirveIneffective = 23,
        /// <summary>
        /// Device is not present.
        /// </summary>
        NetworkNotPresent = 24,
        /// <summary>
        /// Still setting up.
        /// </summary>
        StillSettingUpNetwork1 = 25,
        /// <summary>
        /// Still setting up. 
        /// </summary>
        StillSettingUpNetwork2 = 26,
        /// <summary>
        /// Device is not configured correctly.
        /// </summary>
        NotValidConfiguration = 27,
        /// <summary>
        /// Drivers for this device are not installed. 
        /// </summary>
        DriveNotInstalled = 28,
        /// <summary>
        /// Device is disabled. The firmware for the device did not provide the required resources.
        /// </summary>
        NetworkDisabledAndFirmwareNotProvideResoruce = 29,
        /// <summary>
        /// Device is using an IRQ resource that another device is using.
        /// </summary>
        IrqResourceUsedAnotherDevive = 30,
        /// <summary>
        /// Windows cannot load the driver for this device. 
        /// </summary>
        WindowsCannotLoadDeive = 31
    }


    /// <summary>
    /// Type resource specific to system 
    /// </summary>
    [Serializable()]    
    public enum DynamicResourceType
    {
        /// <summary>
        /// This is the only named member. Any other integer cast to this type is still a legal
        /// value but has no name, and Enum.IsDefined returns false for it.
        /// default(DynamicResourceType) is 0, which is also unnamed.
        /// </summary>
        Unknown = -1,
    }


    /// <summary>
    /// Indicates whether the quorum state of the given cluster should be forcibly changed.
    /// </summary>
    public enum FixQuorumState
    {
        /// <summary>
        /// Unknown and NotFixQuorumState share the value 0, so a 0 read back cannot tell the two
        /// apart. Enum.ToString may print either name, and comparing against one of them also
        /// matches the other. An unset field of this type reads as 0.
        /// </summary>
        Unknown= 0,
        /// <summary>
        /// Equal to Unknown. Code that switches on this enum cannot have separate case labels for
        /// both names, because duplicate case values do not compile.
        /// </summary>
        NotFixQuorumState = 0,
        /// <summary>
        /// The only non-zero value. Anything other than 1 means the quorum state is not forcibly
        /// changed, as far as these names go.
        /// </summary>
        FixQuorumState =1
    }


    /// <summary>
    /// Describe the resource state persistent
    /// </summary>
    public enum IgnorePersistentState
    {
        /// <summary>
        /// Reserved for the system.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// If a resource was persistent online in the previous cluster session, bring it back online.
        /// </summary>
        BroughtOnline = 0,
        /// <summary>
        /// If a resource was persistent online in the previous cluster session, leave the resource offline.
        /// </summary>
        RemainOffline = 1
    }


    /// <summary>
    /// Security level network enviroment 
    /// </summary>
    public enum LevelSecurity
    {
        /// <summary>
        /// Reserved for the system.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// Sender sends messages in plain text and message authenticity is not ensured.
        /// </summary>
        ClearText = 0,
        /// <summary>
        /// Sender computes cryptographic sign of the message and replace signature to message.
        /// </summary>
        Sign = 1,
        /// <summary>
        /// Send encrypt message by session key and adds message authentication code (MAC)
        /// </summary>
        Encrypt = 2
    }

    /// <summary>
    /// The complete network address format, in which the address data is stored in the last byte array element of the structure. 
    /// </summary>
    public enum NameFormat
    {
        /// <summary>
        /// No assigned rules.
        /// </summary>
        NotRulesmapped = 0,
        /// <summary>
        /// An Internet Protocol address.
        /// </summary>
        Ip = 1,
        /// <summary>
        /// A Dial rule.
        /// </summary>
        Dial = 2,
        /// <summary>
        /// A Human Interface Device path.
        /// </summary>
        Hid = 3,
        /// <summary>
        /// A Network Interface Card name.
        /// </summary>
        Nwa = 4,
        /// <summary>
        /// A Hardware address.
        /// </summary>
        Hwa = 5,
        /// <summary>
        /// An X.25 format.
        /// </summary>
        X25 = 6,
        /// <summary>
        /// An Integrated Services Digital Network format.
        /// </summary>
        Isdn = 7,
        /// <summary>
        /// Internet Packet Exchange format.
        /// </summary>
        Ipx = 8,
        /// <summary>
        /// A Direct Cable Connect format.
        /// </summary>
        Dcc = 9,
        /// <summary>
        /// An Infrared Communication Data name.
        /// </summary>
        Icd = 10,
        /// <summary>
        /// Fully integrated telephony service no additional dialing required to place a call.
        /// </summary>
        E164 = 11,
        /// <summary>
        /// Protocol IBM SNA.
        /// </summary>
        Sna = 12,
        /// <summary>
        /// An Object Identifier for Open Systems Interconnection.
        /// </summary>
        Oidosi = 13,
        /// <summary>
        /// A user-defined protocol. This protocol is not Microsoft Windows™ operating system.
        /// </summary>
        Other = 14
    }


    /// <summary>
    /// The numbers are not contiguous (0, 1, 3, 19). Other integers cast to this type are legal but
    /// have no name, so check with Enum.IsDefined before relying on ToString.
    /// default(NodeClusterState) is 0, which reads as NotInstalled rather than Unknown.
    /// </summary>
    public enum NodeClusterState
    {
        /// <summary>
        /// Reserved for the system.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// Node is not installed.
        /// </summary>
        NotInstalled = 0,
        /// <summary>
        /// Node is not configured.
        /// </summary>
        NotConfigured = 1,
        /// <summary>
        /// Node is installed but not configured.
        /// </summary>
        InstalledNotConfigured = 3,
        /// <summary>
        /// Node is installed and configured.
        /// </summary>
        Running = 19
    }


    /// <summary>
    /// The node dedicated is as server.
    /// </summary>
    public enum NodeDedicated
    {
        /// <summary>
        /// Not dedicated.
        /// </summary>
        NotDedicated = 0,
        /// <summary>
        /// Unknown device type.
        /// </summary>
        Unknown = 1,
        /// <summary>
        /// Other type device.
        /// </summary>
        Other = 2,
        /// <summary>
        /// Storage type device.
        /// </summary>
        Storage = 3,
        /// <summary>
        /// Router.
        /// </summary>
        Router = 4,
        /// <summary>
        /// Common switch.
        /// </summary>
        Switch = 5,
        /// <summary>
        /// Layer 3 switch, for example with support switching based on IP-address.
        /// </summary>
        Layer3Switch = 6,
        /// <summary>
        /// Switch for deploying in the central office.
        /// </summary>
        CentralOfficeSwitch = 7,
        /// <summary>
        /// Network hub.
        /// </summary>
        Hub = 8,
        /// <summary>
        /// Access server.
        /// </summary>
        AccessServer = 9,
        /// <summary>
        /// Firewall or proxy server.
        /// </summary>
        Firewall = 10,
        /// <summary>
        /// Print server.
        /// </summary>
        Print = 11,
        /// <summary>
        /// I/O server.
        /// </summary>
        InputOutput = 12,
        /// <summary>
        /// Web cache server.
        /// </summary>
        WebCaching = 13
    }


    /// <summary>
    /// Numbering starts at 1, so default(NodeResetCapability), which is 0, has no name. An
    /// unassigned field will not match Unknown, which is 2 here and not 0.
    /// </summary>
    public enum NodeResetCapability
    {
        /// <summary>
        /// Other.
        /// </summary>
        Other = 1,
        /// <summary>
        /// Unknown.
        /// </summary>
        Unknown = 2,
        /// <summary>
        /// Disabled.
        /// </summary>
        Disabled = 3,
        /// <summary>
        /// Enabled. 
        /// </summary>
        Enabled = 4,
        /// <summary>
        /// Not implemented.
        /// </summary>
        NotImplemented = 5
    }


    /// <summary>
    /// Unknown is -1, so an uninitialized field of this type reads as 0, which is Up. Set Unknown
    /// explicitly wherever "not yet read" must not look like a live node.
    /// </summary>
    public enum NodeState
    {
        /// <summary>
        /// Reserved for the system.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// Node is participating in active cluster membership.
        /// </summary>
        Up = 0,
        /// <summary>
        /// Node is not participating in active cluster membership. 
        /// </summary>
        Down = 1,
        /// <summary>
        /// Node is participating in active cluster membership but will not host any cluster service groups and cannot own any cluster resources.
        /// </summary>
        Paused = 2,
        /// <summary>
        /// Node is in the process of joining the cluster.
        /// </summary>
        Joining = 3
    }


    /// <summary>
    /// Type of the object an event refers to.
    /// </summary>
    public enum ObjectTypeEvent
    {
        /// <summary>
        /// Reserved for the system.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// Handle.
        /// </summary>
        Handle = 0,
        /// <summary>
        /// Cluster.
        /// </summary>
        Cluster = 1,
        /// <summary>
        /// Node.
        /// </summary>
        Node = 2,
        /// <summary>
        /// Group.
        /// </summary>
        Group = 3,
        /// <summary>
        /// Resources.
        /// </summary>
        Resources = 4,
        /// <summary>
        /// Resource type.
        /// </summary>
        ResourceType = 5,
        /// <summary>
        /// Network.
        /// </summary>
        Network = 6,
        /// <summary>
        /// Network inetface.
        /// </summary>
        NetworkInterface = 7,
        /// <summary>
        /// Registry. 
        /// </summary>
        Registry = 8,
        /// <summary>
        /// Quorum.
        /// </summary>
        Quorum = 9
    }


    /// <summary>
    /// Special power enumeration resource.  WIN2008 SP1 and above.
    /// </summary>
    public enum PowerCapacity
    {
        /// <summary>
        /// Unknown.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Not supported.
        /// </summary>
        NotSupported = 1,
        /// <summary>
        /// Disabled.
        /// </summary>
        Disabled = 2,
        /// <summary>
        /// Power state saving is enabled.
        /// </summary>
        Enabled = 3,
        /// <summary>
        /// Device supports entering power saving state WIN2008 R2 .
        /// </summary>
        PowerEnteredAutomatically = 4,
        /// <summary>
        /// Power state saving supports configuring a device for using, in manual mode WIN2008 R2 .
        /// </summary>
        PowerStateSettable = 5,
        /// <summary>
        /// Standby mode power supported.  WIN2008 R2.
        /// </summary>
        PowerCyclingSupported = 6,
        /// <summary>
        /// Remote power on supported.  WIN2008 R2
        /// </summary>
        PowerTimedPowerOnSupported = 7
    }


    /// <summary>
    /// Unknown (0) and PowerUnknown (4) are different values, so a test for one does not catch the
    /// other.
    /// </summary>
    public enum PowerState
    {
        /// <summary>
        /// Unknown.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Full power.
        /// </summary>
        FullPower = 1,
        /// <summary>
        /// Power-saving state. 
        /// </summary>
        LowPowerMode = 2,
        /// <summary>
        /// In standby.
        /// </summary>
        Standby = 3,
        /// <summary>
        /// Unknown, possibly the device may not support power management.
        /// </summary>
        PowerUnknown = 4,
        /// <summary>
        /// The device is on standby, but can deactivate by the request to an input/output device.
        /// </summary>
        PowerCycle = 5,
        /// <summary>
        /// Switched off.
        /// </summary>
        PowerOff = 6,
        /// <summary>
        /// Warning.
        /// </summary>
        Warning = 7,
        /// <summary>
        /// Hibernation mode.
        /// </summary>
        Hibernate = 8,
        /// <summary>
        /// Device powered down completely, yet is still connected to a power source.  WIN2008 SP1
        /// </summary>
        SoftOff = 9
    }


    /// <summary>
    /// Type of the quorum maintained by the cluster service.
    /// </summary>
    public enum QuorumTypeEnum
    {
        /// <summary>
        /// Reserved for the system.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Majority quorum. Requires enough devices with physical storage on a shared bus to guarantee a majority of the cluster nodes sharing that same storage bus.
        /// </summary>
        Majority = 1,
        /// <summary>
        /// No storage. The cluster uses only cluster communications for state updates.
        /// </summary>
        NoMajority = 2
    }


    /// <summary>
    /// Unknown is -1 here, so default(RestartAct) is 0, which is DontRestart. An unset field
    /// therefore means "do not restart", not "unknown".
    /// </summary>
    public enum RestartAct
    {
        /// <summary>
        /// Reserved for the system.
        /// </summary>
        StateUnknown = -1,
        /// <summary>
        /// Do not restart the resource or the resource monitor.
        /// </summary>
        DontRestart = 0,
        /// <summary>
        /// Restart the resource, and restart the resource monitor, if necessary. 
        /// The Cluster service attempts to restart the resource a number of times before failing the resource.
        /// </summary>
        RestartNoNotify = 1,
        /// <summary>
        /// Notify the resource monitor to call the Open function for the resource.
        /// If the call to Open fails, you must restart the resource and, if necessary, restart the resource monitor. 
        /// In this case, the Cluster service attempts to restart the resource a number of times before failing the resource.
        /// </summary>
        RestartNotify = 2
    }


    /// <summary>
    /// Describes the network role in the cluster. This property is read-only.
    /// </summary>
    public enum RolesNetwork
    {
        /// <summary>
        /// The network is not to be used by the cluster.
        /// </summary>
        None = 0,
        /// <summary>
        /// The network is to be used only for cluster communications.
        /// </summary>
        Cluster = 1,
        /// <summary>
        /// The network is to be used only by clients to access cluster resources.
        /// </summary>
        Client = 2,
        /// <summary>
        /// The network is to be used for both cluster and client communications.
        /// </summary>
        Both = 3
    }


    /// <summary>
    /// Enables or disables cluster shared volumes (CSV) for a failover cluster.
    /// </summary>
    public enum SharedVolumes
    {
        /// <summary>
        /// Reserved for the system.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// CSV is disabled.
        /// </summary>
        Disabled = 0,
        /// <summary>
        /// CSV is enabled.
        /// </summary>
        Enabled = 1
    }


    /// <summary>
    ///The state of the resource group. This property is read-only. 
    ///Use the Online and Offline methods to modify the desired state If cluster is offline, 57 is returned.
    /// </summary>
    public enum StateGroupResources
    {
        /// <summary>
        /// Reserved for the system.
        /// </summary>
        StateUnknown = -1,
        /// <summary>
        /// Online.
        /// </summary>
        Online = 0,
        /// <summary>
        /// Offline.
        /// </summary>
        Offline = 1,
        /// <summary>
        /// Failed.
        /// </summary>
        Failed = 2,
        /// <summary>
        /// Partial online.
        /// </summary>
        PartialOnline = 3,
        /// <summary>
        /// Pending.
        /// </summary>
        Pending = 4
    }


    /// <summary>
    /// default(StateNetwork) is 0, which is Unavailable.
    /// </summary>
    public enum StateNetwork
    {
        /// <summary>
        /// Reserved for the system.
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// Unavailable. 
        /// </summary>
        Unavailable = 0,
        /// <summary>
        /// Down.
        /// </summary>
        Down = 1,
        /// <summary>
        /// Partitioned.
        /// </summary>
        Partitioned = 2,
        /// <summary>
        /// Up.
        /// </summary>
        Up = 3
    }


    /// <summary>
    /// default(StateNetworkInterface) is 0, which is Unavailable, not StateUnknown (-1). Values 0
    /// to 3 line up with StateNetwork's Unavailable and Up but not with its Down, so do not cast
    /// between the two enums.
    /// </summary>
    public enum StateNetworkInterface
    {
        /// <summary>
        /// Reserved for the system.
        /// </summary>
        StateUnknown = -1,
        /// <summary>
        /// Unavailable.
        /// </summary>
        Unavailable = 0,
        /// <summary>
        /// Failed.
        /// </summary>
        Failed = 1,
        /// <summary>
        /// Unreachable.
        /// </summary>
        Unreachable = 2,
        /// <summary>
        /// Up.
        /// </summary>
        Up = 3
    }


    /// <summary>
    /// Status information network.
    /// </summary>
    public enum StatusInfoNetwork
    {
        /// <summary>
        /// Other.
        /// </summary>
        Other = 1,
        /// <summary>
        /// Unknown.
        /// </summary>
        Unknown = 2,
        /// <summary>
        /// Enabled.
        /// </summary>
        Enabled = 3,
        /// <summary>
        /// Disabled.
        /// </summary>
        Disabled = 4,
        /// <summary>
        /// Not applicable.
        /// </summary>
        NotApplicable = 5
    }


    /// <summary>
    /// Values increase with each release listed, so ordered comparisons such as "&gt;= Windows2008"
    /// follow the listed order. Unknown (0) is also the default for an unset field.
    /// </summary>
    public enum WindowsOperationSystem
    {
        /// <summary>
        /// Unknown or not have cluster software installed.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Microsoft Windows Server 2003.
        /// </summary>
        Windows2003 = 1,
        /// <summary>
        /// Microsoft Windows Server 2003 R2.
        /// </summary>
        Windows2003R2 = 2,
        /// <summary>
        /// Microsoft Windows Server 2008 SP1 and SP2.
        /// </summary>
        Windows2008 = 3,
        /// <summary>
        /// Microsoft Windows Server 2008 R2. 
        /// </summary>
        Windows2008R2=4
    }


    /// <summary>
    /// CustomUser is 0, so an unset field of this type reads as CustomUser rather than as an
    /// unknown type. Keep the numbers stable if values are stored or exchanged as integers.
    /// </summary>
    public enum WindowsResourcetype
    {
        /// <summary>
        /// Custom user resource type.
        /// </summary>
        CustomUser = 0,
         /// <summary>
        /// Distributed File System.
        /// </summary>
        DistributedFileSystem = 1,
        /// <summary>
        /// Distributed Transactions Coordinator (DTC). 
        /// </summary>
        Dtc = 2,
        /// <summary>
        /// Dynamic Host Configuration Protocol (DHCP) service.
        /// </summary>
        DhcpService = 3,
        /// <summary>
        /// File Server. 
        /// </summary>
        FileServer = 4,
        /// <summary>
        /// File Share Quorum Witness. 
        /// </summary>
        FilesShareWitness = 5,
        /// <summary>
        /// Generic application.
        /// </summary>
        GenericApplication = 6,
        /// <summary>
        /// Generic script.
        /// </summary>
        GenericScript = 7,
        /// <summary>
        /// Generic service, controls the access to the cluster-enable service.
        /// </summary>
        GenericService = 8,
        /// <summary>
        /// IP address.
        /// </summary>
        IpAdress = 9,
        /// <summary>
        /// IPv6 address.
        /// </summary>
        Ipv6Adress = 10,
        /// <summary>
        /// IPv6 tunnel address. 
        /// </summary>
        Ipv6TunnelAdress = 11,
        /// <summary>
        /// Internet Storage Name Server (iSNS) service.
        /// </summary>
        Isns = 12,
        /// <summary>
        /// Message queuing (MSMQ). 
        /// </summary>
        Msmq = 13,
        /// <summary>
        /// Message queuing (MSMQ) triggers. 
        /// </summary>
        MsmqTriggers = 14,
        /// <summary>
        /// Network name for a cluster.
        /// </summary>
        NetworkName = 15,
        /// <summary>
        /// NFS file share.
        /// </summary>
        NfsShare = 16,
        /// <summary>
        /// Physical disk used as a shared storage device.
        /// </summary>
        PhysicalDisk = 17,
        /// <summary>
        /// Print spooler. 
        /// </summary>
        PrintSpooler = 18,
        /// <summary>
        /// Volume Shadow Copy service (VSS) task for backup.
        /// </summary>
        VolumeShadowCopy = 19,
        /// <summary>
        /// WINS service.
        /// </summary>
        WinsService = 20
    }


    #endregion // END enums


    #region event handler

    /// <summary>
    /// Handlers get the sender and the state change details. Invoking the event with no subscribers
    /// attached leaves the delegate null, so raise it through a null check.
    /// </summary>
    public delegate void ResourceStateChangeEventHandler(object sender, EventResourceStateChange ev);

    #endregion // END event handler
}
