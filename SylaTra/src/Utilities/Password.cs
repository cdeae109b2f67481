/*
 * Pairs a Melletra user id with a password string; both are set only by the constructor.
 */
namespace SylaTra.Utilities
{
    public class Password
    {
        public long MelletraUserId { get; private set; }
        public string PasswordValue { get; private set; }

        public Password(long id, string pwd)
        {
            MelletraUserId = id;
            PasswordValue = pwd;
        }
    }
}
