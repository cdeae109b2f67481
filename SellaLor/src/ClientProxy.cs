/*
 * Holds proxy settings as plain mutable properties with no validation, so unset values keep
 * language defaults: null strings, port zero, false flags.
 */
namespace SellaLor
{
    public class ClientProxy
    {
        public string Domain { get; set; }
        public string Password { get; set; }
        public int Port { get; set; }
        public bool RequiresAuth { get; set; }
        public string Server { get; set; }
        public ProxyType Type { get; set; }
        public bool UseDefaultCredentials { get; set; }
        public string Username { get; set; }
    }
}
