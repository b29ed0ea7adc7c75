// Stand-in for the Slack.Webhooks package (namespace Slack.Webhooks): SlackClient records each message it is given
// in SlackClient.Posted and sends nothing.
using System.Collections.Generic;

namespace Slack.Webhooks
{
    public enum Emoji
    {
        Collision,
        Eyes,
        Frog
    }

    public class SlackMessage
    {
        public string Channel { get; set; }
        public string Text { get; set; }
        public bool Markdown { get; set; }
        public Emoji IconEmoji { get; set; }
        public string Username { get; set; }
    }

    public class SlackClient
    {
        /// <summary>
        /// Every message given to Post, with the webhook URL it was meant for.
        /// </summary>
        public static readonly List<KeyValuePair<string, SlackMessage>> Posted = new List<KeyValuePair<string, SlackMessage>>();

        readonly string webhookUrl;

        public SlackClient(string webhookUrl, int timeout = 100)
        {
            this.webhookUrl = webhookUrl;
        }

        /// <summary>
        /// Records the message; nothing is sent, so it reports false (not posted).
        /// </summary>
        public virtual bool Post(SlackMessage slackMessage)
        {
            lock (Posted)
                Posted.Add(new KeyValuePair<string, SlackMessage>(webhookUrl, slackMessage));
            return false;
        }
    }
}
