/*
 * Builds and configures Microsoft.Data.ConnectionUI connection dialogs. SqlDataConnectionDialog
 * returns a new dialog preset to the SQL Server source and provider. LoadConfiguration instead
 * fills a dialog supplied by the caller with several sources plus a catch-all unspecified source.
 * Neither method shows the dialog; the caller does that.
 */
using Microsoft.Data.ConnectionUI;


namespace TeltaTia
{
    public static class DataConnectionDialogHelper
    {
        public static DataConnectionDialog SqlDataConnectionDialog()
        {
            DataConnectionDialog dcd = new DataConnectionDialog();
            
            dcd.DataSources.Add(DataSource.SqlDataSource);
            // Only one source is added, and both the source and the provider are preselected, so
            // the dialog starts already set to SQL Server.
            dcd.SelectedDataSource = DataSource.SqlDataSource;
            dcd.SelectedDataProvider = DataProvider.SqlDataProvider;

            return dcd;
        }
        public static void LoadConfiguration(DataConnectionDialog dialog)
        {
            //--Data sources--
            dialog.DataSources.Add(DataSource.SqlDataSource);
            dialog.DataSources.Add(DataSource.SqlFileDataSource);
            dialog.DataSources.Add(DataSource.OracleDataSource);

            dialog.DataSources.Add(DataSource.AccessDataSource);
            dialog.DataSources.Add(DataSource.OdbcDataSource);

            //--Unspecified data source--
            dialog.UnspecifiedDataSource.Providers.Add(DataProvider.SqlDataProvider);
            dialog.UnspecifiedDataSource.Providers.Add(DataProvider.OracleDataProvider);
            dialog.UnspecifiedDataSource.Providers.Add(DataProvider.OleDBDataProvider);
            dialog.UnspecifiedDataSource.Providers.Add(DataProvider.OdbcDataProvider);

            // The unspecified source gets its four providers first and is then added to
            // DataSources as the last entry.
            dialog.DataSources.Add(dialog.UnspecifiedDataSource);
        }
    }
}
