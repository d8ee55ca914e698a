// Stand-in for Microsoft.Data.ConnectionUI.DataConnectionDialog of Microsoft's Data Connection
// Dialog library, which no registry here serves: the list of sources, the unspecified source and
// the selected source and provider, which the project sets before it would show the dialog.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Data.ConnectionUI
{
    /// <summary>
    /// The sources a connection dialog offers and the source and provider selected in it.
    /// </summary>
    public class DataConnectionDialog
    {
        private readonly List<DataSource> dataSources = new List<DataSource>();
        private readonly DataSource unspecifiedDataSource = new DataSource();
        private DataSource selectedDataSource;
        private DataProvider selectedDataProvider;

        public ICollection<DataSource> DataSources
        {
            get { return this.dataSources; }
        }

        /// <summary>
        /// A source of no particular kind; its providers are the caller's to fill.
        /// </summary>
        public DataSource UnspecifiedDataSource
        {
            get { return this.unspecifiedDataSource; }
        }

        /// <summary>
        /// Must be one of DataSources; selecting a source selects its first provider.
        /// </summary>
        public DataSource SelectedDataSource
        {
            get { return this.selectedDataSource; }
            set
            {
                if (value != null && !this.dataSources.Contains(value))
                    throw new InvalidOperationException("The data source is not in the dialog's list.");
                this.selectedDataSource = value;
                this.selectedDataProvider = value == null ? null : value.Providers.FirstOrDefault();
            }
        }

        /// <summary>
        /// Must be one of the selected source's providers.
        /// </summary>
        public DataProvider SelectedDataProvider
        {
            get { return this.selectedDataProvider; }
            set
            {
                if (this.selectedDataSource == null)
                    throw new InvalidOperationException("No data source is selected.");
                if (value != null && !this.selectedDataSource.Providers.Contains(value))
                    throw new InvalidOperationException("The data provider is not offered by the selected data source.");
                this.selectedDataProvider = value;
            }
        }
    }
}
