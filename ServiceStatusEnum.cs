/*
 * Service status codes: negatives mean unknown state or no data, zero no connection, one working,
 * two to seven initialization stages, eight invalid license, nine restarting.
 */
namespace TeltaTia
{
    #region Enums

    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum ServiceStatusEnum
    {
        UnknownState = -2,
        NoData = -1,
        NoConnection = 0,
        Working = 1,

        Initializing = 2,
        InitializingRegisteringPerfMonitorCounters = 3,
        InitializingWaitingForLicense = 4,
        InitializingInvalidLicense = 5,
        InitializingStartingTheService = 6,
        InitializingCompleted = 7,

        InvalidLicense = 8,

        Restarting = 9
    };

    #endregion Enums
}
