// Stand-in for Microsoft.Bot.Connector v3 (not served): the activity types ChatHub sends and reads.
namespace Microsoft.Bot.Connector
{
    public static class ActivityTypes
    {
        public const string Message = "message";
    }

    public class Activity
    {
        public string Type, Id, ChannelId, ServiceUrl, Text;
        public ChannelAccount From, Recipient;
        public ConversationAccount Conversation;
    }

    public class ChannelAccount
    {
        public string Id, Name;
    }

    public class ConversationAccount
    {
        public string Id, Name;
        public bool? IsGroup;
    }
}
