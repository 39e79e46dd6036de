/*
 * Result of an operation: a success flag plus an optional explanatory message.
 */
namespace Lorronix.Player.Library.Sessions
{
    public class ResponseData
    {
        public bool Success
        {
            get;
            set;
        }
        public string? Message
        {
            get;
            set;
        }
    }
}
