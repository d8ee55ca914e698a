/*
 * Declares the operations a remote SQL service exposes to the admin tool: server identity and
 * configuration, WMI queries and method calls, event-log and performance-counter reads, licensing,
 * service settings, database schema, admin-rights checks and service restart. Results cross the
 * boundary as strings, numbers, dictionaries, lists and DataTables, and several calls also return
 * error text through out parameters.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Data;
using System;

#region TeltaTia namespaces

using TeltaTia;

#endregion TeltaTia namespaces

namespace TeltaTia
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface ISQLRemoteService
    {
        //////////////////////////////////////////////////////////////////
        // IMPORTANT OBSERVATION: THIS IS THE FROZEN VERSION OF THE      //
        // ISQLRemoteService INTERFACE TO BE USED IN THE MAIN ADMIN TOOL //
        // PLEASE DO NOT CHANGE ANY PART OF IT                          //
        //////////////////////////////////////////////////////////////////

        string GetSqlServerFullName();
        string GetVersion();
        int GetServerID();
        string GetSqlConnectionString();
        Dictionary<string, int> GetRunningServices();  // Dictionary<ServiveName, ProcessorTime>
        string GetSQLServerConfigSettings();

        //////////////////////////////////////////////////////////////////////
        // methods for accessing administrative objects
        List<Dictionary<string, object>> GetWMIObjects(string wqlRequest, params string[] parameters); // couldn't make this one with params object[] parameters since WCF doesn't support the 'object' type
        List<Dictionary<string, List<string>>> GetWMIObjectsWithProperties(string wqlRequest);
        List<string> GetWMIClasses();
        /// <summary>
        /// Method arguments travel as an object array, unlike GetWMIObjects whose parameters are
        /// strings.
        /// </summary>
        bool InvokeWMIMethod(string wqlRequest, string methodName, object[] args);

        //////////////////////////////////////////////////////////////////////
        // methods for accessing data during the collection phase
        DataTable GetEventLogEntries(string logName, int eventTypes);
        /// <summary>
        /// A call passing only logName and eventTypes binds to the two-parameter overload above,
        /// because C# prefers a candidate that needs no omitted optional arguments; this one is
        /// chosen once a time bound is passed or named.
        /// </summary>
        DataTable GetEventLogEntries(string logName, int eventTypes, DateTime? startTime = null, DateTime? endTime = null);
        DataTable GetEventLogEntries(string logName, int eventTypes, int pageIndex, int pageSize, out int totalRows);
        /// <summary>
        /// Same overload rule: a paged call without start or end time binds to the overload above.
        /// </summary>
        DataTable GetEventLogEntries(string logName, int eventTypes, int pageIndex, int pageSize, out int totalRows, DateTime? startTime = null, DateTime? endTime = null);

        /// <summary>
        /// Single-counter read whose problem text comes back in error alongside the float.
        /// </summary>
        float GetPerfMonValue(string perfMonName, out string error);
        Dictionary<string, float> GetPerfMonValues(List<string> perfMonNames, out Dictionary<string, string> errors);
        /// <summary>
        /// Array form of the batch read; errors is a second output array next to the values.
        /// </summary>
        float[] GetPerfMonValues(string[] perfMonNames, out string[] errors);
        string[] GetPerfMonCategoryInstances(string perfMonCategory);
        void ReRegisterSQLPerfMon(out string message, out System.Diagnostics.EventLogEntryType type);
        void GetDataIOValues(out float totalCacheReadsInMBs, out float totalDataIOReadInMBs, out float totalDataIOWriteInMBs, out Dictionary<string, float[]> instanceDataIOUsageInMBs);
        void GetCPUValues(string perfMonName, out float totalCpuUsage, out Dictionary<string, float> instanceCpuUsage, out string error);

        //////////////////////////////////////////////////////////////////////
        // now the rest of the methods

        int GetServiceStatus();
        bool IsLicensed();
        void UpdateLicense(int serverID, string licenseFile, string license);

        string GetServiceAppSetting(string configName);
        Dictionary<string, string> GetServiceAppSettings();
        bool SetServiceAppSettings(Dictionary<string, string> appSettingsDictionary);

        string GetDatabaseVersion();
        bool UpdateDatabaseSchema(string xml, out string error);

        bool IsUserSQLServerAdmin();
        bool IsUserWinServerAdmin();
        /// <summary>
        /// Overload that takes an explicit user name and SID.
        /// </summary>
        bool IsUserWinServerAdmin(string currentUser, string currentSID);
        bool IsRunningAsService();
        void RestartService();
    }
}
