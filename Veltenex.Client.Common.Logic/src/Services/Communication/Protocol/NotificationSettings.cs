/*
 * Groups notification settings: an on/off flag, a region id, push message settings and an integer
 * time offset.
 */
namespace Veltenex.Client.Common.Logic.Services.Communication.Protocol
{
    public class NotificationSettings
    {
        public bool Enabled { get; set; }

        public int RegionId { get; set; }

        public PushMessagesSettings PushMessages { get; set; }

        public int TimeOffset { get; set; }
    }
}
