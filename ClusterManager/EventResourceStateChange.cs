/*
 * Turns a cluster state-change event, delivered as a ManagementBaseObject, into typed properties.
 * The public constructor first sets EventObjectType to Unknown, then LoadFromManagementObject
 * copies each event property across and converts the creation time to local time.
 * EventDescriptionNewState reads EventObjectType to choose which state enum names EventNewState,
 * so the type must be loaded before the description means anything.
 */
using System;
using System.Management;
using TeltaTia.ClusterManager;

namespace TeltaTia.ClusterManager
{
    public class EventResourceStateChange
    {
        private EventResourceStateChange()
        {
            EventObjectType = ObjectTypeEvent.Unknown;
        }

        public EventResourceStateChange(ManagementBaseObject queryObj)
            : this()
        {
            LoadFromManagementObject(queryObj);
        }

        public DateTime? TimeCreated { get; internal set; }
        
        public UInt16[] SecurityDescriptor { get; internal set; }
        
        public UInt32 EventTypeMajor { get; internal set; }
        
        public UInt32 EventTypeMinor { get; internal set; }

        public String EventObjectName { get; internal set; }
        
        public ObjectTypeEvent EventObjectType { get; internal set; }

        public String EventObjectPath { get; internal set; }

        public UInt32 EventNewState { get; internal set; }

        /// <summary>
        /// Maps the raw numeric state to a member name of the enum matching the object type;
        /// Enum.GetName yields null when the number is no member, and any other type, Unknown
        /// included, gives the text Unknown.
        /// </summary>
        public String EventDescriptionNewState
        {
            get
            {
                String description = String.Empty;

                switch (EventObjectType)
                {
                    case ObjectTypeEvent.Node:
                        description = Enum.GetName(typeof(NodeState), EventNewState);
                        break;

                    case ObjectTypeEvent.Group:
                        description = Enum.GetName(typeof(StateGroupResources), EventNewState);
                        break;

                    case ObjectTypeEvent.Resources:
                        description = Enum.GetName(typeof(StateResources), EventNewState);
                        break;

                    case ObjectTypeEvent.Network:
                        description = Enum.GetName(typeof(StateNetwork), EventNewState);
                        break;

                    case ObjectTypeEvent.NetworkInterface:
                        description = Enum.GetName(typeof(StateNetworkInterface), EventNewState);
                        break;

                    default:
                        description = "Unknown";
                        break;
                }

                return description;
            }
        }

        public String EventNode { get; internal set; }

        public String EventGroup { get; internal set; }

        /// <summary>
        /// Can be called again on an existing instance, since every settable property is
        /// overwritten from the new object.
        /// </summary>
        public void LoadFromManagementObject(ManagementBaseObject eventObject)
        {
            EventGroup = ClusterManager.GetPropertyValue<String>(eventObject, "EventGroup");
            EventNode = ClusterManager.GetPropertyValue<String>(eventObject, "EventNode");
            EventObjectName = ClusterManager.GetPropertyValue<String>(eventObject, "EventObjectName"); ;
            EventObjectPath = ClusterManager.GetPropertyValue<String>(eventObject, "EventObjectPath"); ;
            EventObjectType = ClusterManager.GetPropertyEnum<uint, ObjectTypeEvent>(eventObject, "EventObjectType", ObjectTypeEvent.Unknown);
            
            EventTypeMajor = ClusterManager.GetPropertyValue<UInt32>(eventObject, "EventTypeMajor");
            EventTypeMinor = ClusterManager.GetPropertyValue<UInt32>(eventObject, "EventTypeMinor");

            SecurityDescriptor = ClusterManager.GetPropertyValue<UInt16[]>(eventObject, "SECURITY_DESCRIPTOR");
            
            // TIME_CREATED is taken as 100-nanosecond ticks counted from the origin built below:
            // FromBinary keeps a value under 2^62 as Unspecified ticks, adding the ticks of new
            // DateTime(1601, 1, 1) moves it onto DateTime's own origin, and ToLocalTime treats the
            // Unspecified result as UTC, so a raw zero becomes that origin shifted to the local
            // zone.
            UInt64 tempTime = ClusterManager.GetPropertyValue<UInt64>(eventObject, "TIME_CREATED");
            DateTime? eventTime = DateTime.FromBinary((Int64)tempTime);
            eventTime = eventTime.Value.AddTicks(new DateTime(1601, 1, 1).Ticks);
            TimeCreated = eventTime.Value.ToLocalTime();
            EventNewState = ClusterManager.GetPropertyValue<UInt32>(eventObject, "EventNewState");
        }
    }
}
