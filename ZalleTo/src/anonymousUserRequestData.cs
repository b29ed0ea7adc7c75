/*
 * Body for API.anonymousUser; incomingCulture is filled there by copying culture just before
 * sending.
 */
namespace ZalleTo
{
    public class anonymousUserRequestData
    {
        public string userId { get; set; }
        public string culture { get; set; }
        public string incomingCulture { get; set; }
        public string device { get; set; }
        public string sourcePath { get; set; }
    }
}
