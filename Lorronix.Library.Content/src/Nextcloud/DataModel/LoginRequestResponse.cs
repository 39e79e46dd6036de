/*
 * Pairs a LoginPoll with a login string; both are stored as given and never reassigned.
 */
namespace Lorronix.Library.Content.Nextcloud.DataModel

{
    public class LoginRequestResponse

    {
        public LoginPoll Poll { get; }

        public string Login { get; }

        public LoginRequestResponse ( LoginPoll poll, string login )

        {
            Poll = poll;

            Login = login;
        }
    }
}
