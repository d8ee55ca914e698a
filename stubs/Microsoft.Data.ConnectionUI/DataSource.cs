// Stand-in for Microsoft.Data.ConnectionUI.DataSource of Microsoft's Data Connection Dialog
// library, which no registry here serves: the five sources the project names, each with the
// providers it can be reached through.
using System.Collections.Generic;

namespace Microsoft.Data.ConnectionUI
{
    /// <summary>
    /// A kind of data source and the providers it can be reached through.
    /// </summary>
    public class DataSource
    {
        public static readonly DataSource SqlDataSource = new DataSource(DataProvider.SqlDataProvider, DataProvider.OleDBDataProvider, DataProvider.OdbcDataProvider);
        public static readonly DataSource SqlFileDataSource = new DataSource(DataProvider.SqlDataProvider);
        public static readonly DataSource OracleDataSource = new DataSource(DataProvider.OracleDataProvider, DataProvider.OleDBDataProvider, DataProvider.OdbcDataProvider);
        public static readonly DataSource AccessDataSource = new DataSource(DataProvider.OleDBDataProvider, DataProvider.OdbcDataProvider);
        public static readonly DataSource OdbcDataSource = new DataSource(DataProvider.OdbcDataProvider);

        internal DataSource(params DataProvider[] providers)
        {
            this.Providers = new List<DataProvider>(providers);
        }

        /// <summary>
        /// The providers in the order offered; the first is the default.
        /// </summary>
        public ICollection<DataProvider> Providers { get; private set; }
    }
}
