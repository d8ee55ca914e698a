/*
 * Node characteristic flags on the same bit values as the group flags, with Unknown as zero.
 */
namespace TeltaTia.ClusterManager
{
    public enum CharacteristicsNode
    {
        Unknown = 0,
        DeleteRequiresAllNodes = 0x00000002,
        RequiresStateChangeReason = 0x00000010,
        SingleClusterInstance = 0x00000040,
        SingleGroupInstance = 0x00000080
    }
}
