using Newtonsoft.Json;

namespace SellaLor.Model.User
{
    /// <summary>
    /// v3 shape of a user (/api/content/v3/users): the contact fields sit in Detail.
    /// </summary>
    public class UserV3
    {
        public UserV3() { }

        internal UserV3(User user)
        {
            Id = user.Id;
            DisplayName = user.DisplayName;
            AvatarKey = user.AvatarKey;
            Role = user.Role;
            Detail = new UserV3Detail
            {
                Email = user.EmailAddress,
                Title = user.Title,
                PhoneNumber = user.PhoneNumber,
                Pending = user.Pending,
                EmployeeNumber = user.EmployeeNumber
            };
        }

        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }

        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "avatarKey")]
        public string AvatarKey { get; set; }

        [JsonProperty(PropertyName = "role")]
        public string Role { get; set; }

        [JsonProperty(PropertyName = "detail")]
        public UserV3Detail Detail { get; set; }
    }

    public class UserV3Detail
    {
        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "phoneNumber")]
        public string PhoneNumber { get; set; }

        [JsonProperty(PropertyName = "pending")]
        public bool Pending { get; set; }

        [JsonProperty(PropertyName = "employeeNumber")]
        public string EmployeeNumber { get; set; }
    }
}
