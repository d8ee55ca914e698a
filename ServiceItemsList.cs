using System;

namespace TeltaTia
{
    public class ServiceItemsList : ObservableList<ServiceItem>
    {
        /// <summary>
        /// Nothing in this class takes this lock itself; callers must lock on it around every read
        /// and write of the list, including the Contains checks, for the shared guard to hold.
        /// </summary>
        public object SyncObject = new object();

        /// <summary>Checks if the specified <paramref name="fullName"/> appears in the list already, regardless of case.</summary>
        public bool ContainsFullName(string fullName)
        {
            // Matching is by ordinal case-insensitive equality, so a null fullName only matches
            // entries whose SQLServerFullName is also null.
            return Find(x => String.Equals(x.SQLServerFullName, fullName, StringComparison.OrdinalIgnoreCase)) != null;
        }

        /// <summary>Checks if the specified <paramref name="instanceName"/> appears in the list already, regardless of case.</summary>
        public bool ContainsInstanceName(string instanceName)
        {
            return Find(x => String.Equals(x.InstanceName, instanceName, StringComparison.OrdinalIgnoreCase)) != null;
        }

        /// <summary>Standard comparison method that orders items by their SQLServerFullName properties, ignoring case.</summary>
        public static int ComparisonByFullName(ServiceItem x, ServiceItem y)
        {
            // Null names compare as less than any non-null name, so entries without a full name
            // sort first.
            return System.StringComparer.OrdinalIgnoreCase.Compare(x.SQLServerFullName, y.SQLServerFullName);
        }

        /// <summary>Standard comparison method that orders items by their InstanceName properties, ignoring case.</summary>
        public static int ComparisonByInstanceName(ServiceItem x, ServiceItem y)
        {
            return System.StringComparer.OrdinalIgnoreCase.Compare(x.InstanceName, y.InstanceName);
        }
    }
}
