/*
 * Holds a login name and app password, both set once by the constructor and read-only afterwards.
 */
namespace Lorronix.Library.Content.Nextcloud.DataModel

{
    public class CredentialsResponse

    {
        public string LoginName { get; }

        public string AppPassword { get; }

        public CredentialsResponse ( string loginName, string appPassword )

        {
            LoginName = loginName;

            AppPassword = appPassword;
        }
    }
}
