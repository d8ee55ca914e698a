// Stand-in for Microsoft.Data.ConnectionUI.DataProvider of Microsoft's Data Connection Dialog
// library, which no registry here serves: the four providers the project names, nothing more.
namespace Microsoft.Data.ConnectionUI
{
    /// <summary>
    /// A .NET data provider that a data source can be reached through.
    /// </summary>
    public class DataProvider
    {
        public static readonly DataProvider SqlDataProvider = new DataProvider();
        public static readonly DataProvider OracleDataProvider = new DataProvider();
        public static readonly DataProvider OleDBDataProvider = new DataProvider();
        public static readonly DataProvider OdbcDataProvider = new DataProvider();

        private DataProvider()
        {
        }
    }
}
