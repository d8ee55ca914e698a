/*
 * Indexes the main menu entries from zero upward; None, at minus one, means no entry and is the
 * default UserSettings stores.
 */
namespace TeltaTia
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum DataGridMenuItemIndex
    {
        None = -1,
        GettingStarted = 0,
        Database = 1,
        Cluster = 2,
        Credentials = 3,
        Licenses = 4,
        Services = 5,
        Settings = 6,
        AutomaticUpdates = 7,
        ClientApplication = 8
    }
}
