using System;
using System.Collections.Generic;
using System.Management;

namespace TeltaTia.ClusterManager
{
    public class ClusterPrivateProperties : IDisposable
    {
        public PropertyData[] PropertyData { get; internal set; }

        private readonly ManagementBaseObject _instance;
        public ManagementBaseObject Instance {
            get { return _instance; }
        }

        private ClusterPrivateProperties()
        {
        }

        /// <summary>
        /// Snapshots the resource's PrivateProperties into an array; edits go to that array until
        /// ConvertToManagementBaseObject writes them back.
        /// </summary>
        public ClusterPrivateProperties(ManagementObject queryObj) : this()
        {
            try {
                _instance = (ManagementBaseObject)queryObj["PrivateProperties"];
                PropertyData = new PropertyData[_instance.Properties.Count];
                _instance.Properties.CopyTo(PropertyData, 0);
            }
            catch {
                PropertyData = new PropertyData[0];
            }
        }

        /// <summary>
        /// Names match case-insensitively; every match is set, and an unknown name is silently
        /// ignored.
        /// </summary>
        public void SetPropertyValue(string propertyName, object value)
        {
            foreach (PropertyData property in PropertyData) {
                if (string.Equals(property.Name, propertyName, StringComparison.OrdinalIgnoreCase)) {
                    property.Value = value;
                }
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes the underlying PrivateProperties object, so any object returned by
        /// ConvertToManagementBaseObject becomes unusable afterwards.
        /// </summary>
        public void Dispose()
        {
            if (Instance != null) {
                Instance.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// Converts <see cref="TeltaTia.ClusterManager.ClusterPrivateProperties"/> to <see cref="System.Management.ManagementBaseObject"/>	
        /// </summary>
        /// <param name="clsprop"><see cref="TeltaTia.ClusterManager.ClusterPrivateProperties"/> to convert</param>
        /// <returns><see cref="System.Management.ManagementBaseObject"/></returns>
        public static System.Management.ManagementBaseObject ConvertToManagementBaseObject(ClusterPrivateProperties clsprop)
        {
            // Returns the same instance, not a copy, with every array value written into it.
            System.Management.ManagementBaseObject o = clsprop.Instance;

            if (clsprop.PropertyData != null) {
                foreach (PropertyData prop in clsprop.PropertyData) {
                    o[prop.Name] = prop.Value;
                }
            }
            return o;
        }
    }
}
