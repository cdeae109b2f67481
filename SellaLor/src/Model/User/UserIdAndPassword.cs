using Newtonsoft.Json;

namespace SellaLor.Model.User
{
    /// <summary>
    /// Body of PUT /api/identity/v1/password.
    /// </summary>
    public class UserIdAndPassword
    {
        public UserIdAndPassword(long userId, string password)
        {
            UserId = userId;
            Password = password;
        }

        [JsonProperty(PropertyName = "userId")]
        public long UserId { get; set; }

        [JsonProperty(PropertyName = "password")]
        public string Password { get; set; }
    }
}
