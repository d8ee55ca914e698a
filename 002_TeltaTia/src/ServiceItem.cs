using System;
using System.ComponentModel;

namespace TeltaTia
{
    /// <summary>
    /// One SQL Server instance on this machine and its data collection service.
    /// </summary>
    public class ServiceItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
