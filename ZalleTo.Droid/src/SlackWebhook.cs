/*
 * Holds preset webhook destinations, each a channel plus a webhook URL. WebhookIntegration is the
 * plain holder that SlackLogger reads when it builds its client and sets each message's channel.
 */
namespace ZalleTo.Droid
{
    public class Webhook
    {
        public static readonly WebhookIntegration Default = new WebhookIntegration
        {
            Channel = "#debug",
            Url = "https://hooks.slack.com/services/DEFAULT_WEBHOOK_PLACEHOLDER"
        };
        public static readonly WebhookIntegration Eric = new WebhookIntegration
        {
            Channel = "#debug_alex",
            Url = "https://hooks.slack.com/services/DEVELOPER_A_WEBHOOK_PLACEHOLDER"
        };
        public static readonly WebhookIntegration Jon = new WebhookIntegration
        {
            Channel = "#debug_robin",
            Url = "https://hooks.slack.com/services/DEVELOPER_B_WEBHOOK_PLACEHOLDER"
        };
        public static readonly WebhookIntegration Test = new WebhookIntegration
        {
            Channel = "#debug_test",
            Url = "https://hooks.slack.com/services/TEST_WEBHOOK_PLACEHOLDER"
        };
    }

    public class WebhookIntegration
    {
        public string Channel { get; set; }
        public string Url { get; set; }
    }
}
