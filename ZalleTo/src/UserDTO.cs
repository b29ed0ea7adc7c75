/*
 * Chat user state, and the result of accepting an invite, which pairs that state with a flag for
 * showing a welcome.
 */
namespace ZalleTo
{
    public class ChatStateDTO
    {
        public string FirstName { get; set; }
        public int RoomId { get; set; }
        public string AvatarUrl { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public ChatStateDTO() { }
    }
    
    public class AcceptedInviteDTO
    {
        public ChatStateDTO chatState { get; set; }
        public bool showWelcome { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public AcceptedInviteDTO() { }
    }
}
