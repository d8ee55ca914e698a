/*
 * Holds one instance's state as bindable properties. Every setter goes through SetField, so
 * PropertyChanged fires only on a real change and also names the derived properties that read the
 * field. For example, setting ServiceState raises events for ServiceState, ServiceStatus,
 * ServiceStatusImage, ServiceStateText and ServiceStateImage. The status texts and images, the
 * account type and IsRunningOnLocalMachine are computed on each read. The icons are static fields
 * that every item shares.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.ServiceProcess;

namespace TeltaTia
{
    /// <summary>
    /// One SQL Server instance on this machine and its data collection service. MainForm fills it
    /// from the registry, the Service Control Manager and the service's config file.
    /// </summary>
    public class ServiceItem : INotifyPropertyChanged
    {
        /// <summary>
        /// A blank 16x16 bitmap stands in wherever no icon applies, so the grid always gets an
        /// image.
        /// </summary>
        private static readonly Image BlankImage = new Bitmap(16, 16);
        private static readonly Image WorkingImage = SharedResourcesAdmin.SuccessGreen16x16;
        private static readonly Image NoConnectionImage = SharedResourcesAdmin.ErrorRed;
        private static readonly Image RunningImage = SharedResourcesAdmin.ArrowUpStateGreen;
        private static readonly Image StoppedImage = SharedResourcesAdmin.ArrowDownStateRed;
        private static readonly Image PausedImage = SharedResourcesAdmin.PauseActionGreen;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Stores the value and raises PropertyChanged for it and the names given, only when it changed.</summary>
        private void SetField<T>(ref T field, T value, string propertyName, params string[] dependentNames)
        {
            // The default comparer compares strings by value, so assigning the same text again
            // raises nothing.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            OnPropertyChanged(propertyName);
            // Dependent names are raised after the property itself, in the order given.
            foreach (string dependentName in dependentNames)
                OnPropertyChanged(dependentName);
        }

        #region SQL Server instance

        /// <summary>
        /// String fields start as string.Empty so bindings never see null. The logon username and
        /// password are the only ones that start as null.
        /// </summary>
        private string _InstanceName = string.Empty;
        public string InstanceName
        {
            get { return _InstanceName; }
            set { SetField(ref _InstanceName, value, "InstanceName"); }
        }

        private string _SQLServerFullName = string.Empty;
        public string SQLServerFullName
        {
            get { return _SQLServerFullName; }
            set { SetField(ref _SQLServerFullName, value, "SQLServerFullName"); }
        }

        private string _MachineName = string.Empty;
        public string MachineName
        {
            get { return _MachineName; }
            // Also notifies IsRunningOnLocalMachine, which compares MachineName when there is no
            // cluster owner.
            set { SetField(ref _MachineName, value, "MachineName", "IsRunningOnLocalMachine"); }
        }

        private string _ServerOSSerialNumber = string.Empty;
        public string ServerOSSerialNumber
        {
            get { return _ServerOSSerialNumber; }
            set { SetField(ref _ServerOSSerialNumber, value, "ServerOSSerialNumber"); }
        }

        /// <summary>The last menu step this instance enables; None until MainForm has read it.</summary>
        private DataGridMenuItemIndex _LastEnabledRowIdx = DataGridMenuItemIndex.None;
        public DataGridMenuItemIndex LastEnabledRowIdx
        {
            get { return _LastEnabledRowIdx; }
            set { SetField(ref _LastEnabledRowIdx, value, "LastEnabledRowIdx"); }
        }

        #endregion SQL Server instance

        #region Windows service

        private string _ServiceName = string.Empty;
        public string ServiceName
        {
            get { return _ServiceName; }
            set { SetField(ref _ServiceName, value, "ServiceName"); }
        }

        private bool _IsInstalled;
        public bool IsInstalled
        {
            get { return _IsInstalled; }
            // Installation changes every status text and image, so all of them are notified.
            set { SetField(ref _IsInstalled, value, "IsInstalled", "ServiceStatus", "ServiceStatusImage", "ServiceStateText", "ServiceStateImage"); }
        }

        /// <summary>The state the Service Control Manager reports; Stopped while not installed.</summary>
        private ServiceControllerStatus _ServiceState = ServiceControllerStatus.Stopped;
        public ServiceControllerStatus ServiceState
        {
            get { return _ServiceState; }
            set { SetField(ref _ServiceState, value, "ServiceState", "ServiceStatus", "ServiceStatusImage", "ServiceStateText", "ServiceStateImage"); }
        }

        public bool IsRunning
        {
            // Requires IsInstalled, so an uninstalled item whose state reads Running still counts
            // as not running.
            get { return IsInstalled && ServiceState == ServiceControllerStatus.Running; }
        }

        public bool IsPaused
        {
            get { return IsInstalled && ServiceState == ServiceControllerStatus.Paused; }
        }

        public bool IsStopped
        {
            // Does not check IsInstalled. Since the state defaults to Stopped, an item that is not
            // installed reads as stopped.
            get { return ServiceState == ServiceControllerStatus.Stopped; }
        }

        public string ServiceStateText
        {
            // An installed service running gives "Running"; an uninstalled one gives "Not
            // Installed" whatever its state.
            get { return IsInstalled ? ServiceState.ToString() : "Not Installed"; }
        }

        public Image ServiceStateImage
        {
            get
            {
                if (!IsInstalled)
                    return BlankImage;
                // Pending states such as StartPending and StopPending fall to the blank image.
                switch (ServiceState)
                {
                    case ServiceControllerStatus.Running:
                        return RunningImage;
                    case ServiceControllerStatus.Stopped:
                        return StoppedImage;
                    case ServiceControllerStatus.Paused:
                        return PausedImage;
                    default:
                        return BlankImage;
                }
            }
        }

        /// <summary>
        /// The ServiceStatusEnum name of what the admin can tell: NoData while not installed,
        /// NoConnection while installed but not running, Working while running.
        /// </summary>
        public string ServiceStatus
        {
            get { return ServiceStatusValue.ToString(); }
        }

        public Image ServiceStatusImage
        {
            get
            {
                // NoData, an uninstalled service, gets the blank image.
                switch (ServiceStatusValue)
                {
                    case ServiceStatusEnum.Working:
                        return WorkingImage;
                    case ServiceStatusEnum.NoConnection:
                        return NoConnectionImage;
                    default:
                        return BlankImage;
                }
            }
        }

        private ServiceStatusEnum ServiceStatusValue
        {
            // Not installed gives NoData, installed and Running gives Working, and any other
            // installed state, Paused included, gives NoConnection.
            get { return !IsInstalled ? ServiceStatusEnum.NoData : IsRunning ? ServiceStatusEnum.Working : ServiceStatusEnum.NoConnection; }
        }

        private string _ServiceFolder = string.Empty;
        public string ServiceFolder
        {
            get { return _ServiceFolder; }
            set { SetField(ref _ServiceFolder, value, "ServiceFolder"); }
        }

        private string _ServiceStartupType = string.Empty;
        public string ServiceStartupType
        {
            get { return _ServiceStartupType; }
            set { SetField(ref _ServiceStartupType, value, "ServiceStartupType"); }
        }

        private string _ServiceVersion = string.Empty;
        public string ServiceVersion
        {
            get { return _ServiceVersion; }
            set { SetField(ref _ServiceVersion, value, "ServiceVersion"); }
        }

        /// <summary>
        /// A ServiceAccount name ("LocalSystem", "User", ...) or, as read from the service's
        /// registry key, "LocalSystem", "NT AUTHORITY\LocalService" or the user's name.
        /// </summary>
        private string _ServiceLogonAccount = string.Empty;
        public string ServiceLogonAccount
        {
            get { return _ServiceLogonAccount; }
            // Also notifies IsCustomUserLogonAccount, which is derived from this value.
            set { SetField(ref _ServiceLogonAccount, value, "ServiceLogonAccount", "IsCustomUserLogonAccount"); }
        }

        private string _ServiceLogonUsername;
        public string ServiceLogonUsername
        {
            get { return _ServiceLogonUsername; }
            set { SetField(ref _ServiceLogonUsername, value, "ServiceLogonUsername"); }
        }

        private string _ServiceLogonPassword;
        public string ServiceLogonPassword
        {
            get { return _ServiceLogonPassword; }
            set { SetField(ref _ServiceLogonPassword, value, "ServiceLogonPassword"); }
        }

        /// <summary>The ServiceAccount that ServiceLogonAccount names; User for any other account.</summary>
        public ServiceAccount ServiceAccountType
        {
            get
            {
                // The prefix is stripped so the registry form parses, e.g. "NT
                // AUTHORITY\LocalService" becomes "LocalService" and then
                // ServiceAccount.LocalService.
                string account = ServiceLogonAccount ?? string.Empty;
                if (account.StartsWith(@"NT AUTHORITY\", StringComparison.OrdinalIgnoreCase))
                    account = account.Substring(@"NT AUTHORITY\".Length);
                ServiceAccount serviceAccount;
                return Enum.TryParse(account, true, out serviceAccount) && Enum.IsDefined(typeof(ServiceAccount), serviceAccount)
                    ? serviceAccount : ServiceAccount.User;
            }
        }

        public bool IsCustomUserLogonAccount
        {
            // True for every account that is not a built-in one, an empty or null
            // ServiceLogonAccount included.
            get { return ServiceAccountType == ServiceAccount.User; }
        }

        #endregion Windows service

        #region Service configuration

        private string _ConnectionString = string.Empty;
        public string ConnectionString
        {
            get { return _ConnectionString; }
            set { SetField(ref _ConnectionString, value, "ConnectionString"); }
        }

        private int _ServerID;
        public int ServerID
        {
            get { return _ServerID; }
            set { SetField(ref _ServerID, value, "ServerID"); }
        }

        private string _ServicePort = string.Empty;
        public string ServicePort
        {
            get { return _ServicePort; }
            set { SetField(ref _ServicePort, value, "ServicePort"); }
        }

        #endregion Service configuration

        #region Cluster

        private string _ServiceClusterResource = string.Empty;
        public string ServiceClusterResource
        {
            get { return _ServiceClusterResource; }
            // Also notifies IsRegisterAsClusterResource, which is true whenever this is non-empty.
            set { SetField(ref _ServiceClusterResource, value, "ServiceClusterResource", "IsRegisterAsClusterResource"); }
        }

        public bool IsRegisterAsClusterResource
        {
            get { return !string.IsNullOrEmpty(ServiceClusterResource); }
        }

        private string _ASClusterResource = string.Empty;
        public string ASClusterResource
        {
            get { return _ASClusterResource; }
            set { SetField(ref _ASClusterResource, value, "ASClusterResource"); }
        }

        private string _ClusterGroup = string.Empty;
        public string ClusterGroup
        {
            get { return _ClusterGroup; }
            set { SetField(ref _ClusterGroup, value, "ClusterGroup"); }
        }

        private string _ClusterOwner = string.Empty;
        public string ClusterOwner
        {
            get { return _ClusterOwner; }
            // Also notifies IsRunningOnLocalMachine, because a set owner changes which name it
            // compares.
            set { SetField(ref _ClusterOwner, value, "ClusterOwner", "IsRunningOnLocalMachine"); }
        }

        /// <summary>True when the instance runs on this machine: its cluster owner is this node, or without a cluster its machine is this one.</summary>
        public bool IsRunningOnLocalMachine
        {
            // Without a cluster owner, MachineName "srv1" on a machine named "SRV1" gives true,
            // since both comparisons ignore case. With an owner, it is compared with
            // MainForm.TheApp.ClusterMachineName, so a MainForm must have been constructed first.
            get { return string.IsNullOrEmpty(ClusterOwner) ? string.Equals(MachineName, Environment.MachineName, StringComparison.OrdinalIgnoreCase) : string.Equals(ClusterOwner, MainForm.TheApp.ClusterMachineName, StringComparison.OrdinalIgnoreCase); }
        }

        #endregion Cluster

        #region License

        private LicenseStatusEnum _LicenseStatus = LicenseStatusEnum.None;
        public LicenseStatusEnum LicenseStatus
        {
            get { return _LicenseStatus; }
            // The license image and text are derived from this status, so both are notified.
            set { SetField(ref _LicenseStatus, value, "LicenseStatus", "LicenseStatusImage", "LicenseStatusText"); }
        }

        /// <summary>Green for a valid license, a warning for none, red for a refused one.</summary>
        public Image LicenseStatusImage
        {
            get
            {
                // None is checked first because it carries no Valid flag and would otherwise show
                // red.
                if (LicenseStatus == LicenseStatusEnum.None)
                    return SharedResourcesAdmin.WarningYellow16x16;
                // The test is a flag test, so a status with Valid set shows green even when other
                // flags are set too.
                return Extensions.EnumExtensions.HasFlag(LicenseStatus, LicenseStatusEnum.Valid) ? SharedResourcesAdmin.SuccessGreen16x16 : SharedResourcesAdmin.ErrorRed;
            }
        }

        public string LicenseStatusText
        {
            get
            {
                if (LicenseStatus == LicenseStatusEnum.None)
                    return "No license";
                // Any status without the Valid flag is worded by
                // RequestLicenseDialog.GetLicenseStatusMessage.
                return Extensions.EnumExtensions.HasFlag(LicenseStatus, LicenseStatusEnum.Valid) ? "Valid" : Forms.RequestLicenseDialog.GetLicenseStatusMessage(LicenseStatus);
            }
        }

        private string _LicenseText = string.Empty;
        public string LicenseText
        {
            get { return _LicenseText; }
            set { SetField(ref _LicenseText, value, "LicenseText"); }
        }

        private string _LicenseType = string.Empty;
        public string LicenseType
        {
            get { return _LicenseType; }
            set { SetField(ref _LicenseType, value, "LicenseType"); }
        }

        private string _LicenseExpDate = string.Empty;
        public string LicenseExpDate
        {
            get { return _LicenseExpDate; }
            set { SetField(ref _LicenseExpDate, value, "LicenseExpDate"); }
        }

        private string _SupportExpDate = string.Empty;
        public string SupportExpDate
        {
            get { return _SupportExpDate; }
            set { SetField(ref _SupportExpDate, value, "SupportExpDate"); }
        }

        #endregion License
    }
}
