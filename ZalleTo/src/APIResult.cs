/*
 * Holds the result of an API call: a status code, an optional message and message id, and an
 * optional JSON string in data.
 */
namespace ZalleTo
{
    public class APIResult
    {
        public APIResultCode status { get; set; }
        public string data { get; set; }
        public MessageId messageId { get; set; }
        public string message { get; set; }

        public APIResult(APIResultCode _status, string _message = "", MessageId _messageId = MessageId.NotSet, string _data = "")
        {
            status = _status;
            message = _message;
            messageId = _messageId;
            data = _data;
        }
    }
}
