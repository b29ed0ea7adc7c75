/*
 * Posts log lines to a Slack channel through an incoming webhook. Each message is tagged with the
 * build type and an emoji for its log level.
 */
using Slack.Webhooks;
using System;

namespace ZalleTo.Droid
{
    public class SlackLogger
    {
        private WebhookIntegration Integration;
        private SlackClient Client;
        private string BuildType;

        public SlackLogger(WebhookIntegration integration, string buildType)
        {
            Integration = integration;
            BuildType = buildType;
            Client = new SlackClient(integration.Url, 100);
        }

        public void Log(string markdown, LogLevel level = LogLevel.Notice, Exception ex = null)
        {
            // For example, build type "Debug", text "Upload failed" and an exception with message
            // "timeout" give "[Debug] Upload failed `timeout`".
            var exceptionMessage = ex == null ? string.Empty : " `" + ex.Message + "`";

            markdown = "[" + BuildType + "] " + markdown + exceptionMessage;

            var m = new SlackMessage
            {
                Channel = Integration.Channel,
                Text = markdown,
                Markdown = true,
                IconEmoji = GetLogLevelEmoji(level),
                Username = "Debugger"
            };

            Client.Post(m);
        }

        /// <summary>
        /// Notice, Warning and Error each get their own emoji, and any other level falls back to
        /// the Notice emoji.
        /// </summary>
        private static Emoji GetLogLevelEmoji(LogLevel level)
        {
            switch (level)
            {
                case LogLevel.Notice:
                    return Emoji.Collision;
                case LogLevel.Warning:
                    return Emoji.Eyes;
                case LogLevel.Error:
                    return Emoji.Frog;
            }

            return Emoji.Collision;
        }
    }
}
