/*
 * Models a user in the shape of the v1 user API, with audit times held as longs and exposed
 * through UTC and local DateTime views. An internal constructor copies a subset of fields out of a
 * UserV3 and its Detail, leaving the rest at their defaults. Equality and hashing use only Id, so
 * instances with the same Id match in collections regardless of their other fields.
 */
using System;
using Newtonsoft.Json;
using SellaLor.Utils;

namespace SellaLor.Model.User
{
    public class User
    {
        public User() { }

        /// <summary>
        /// Copies identity fields from the user and contact fields from user.Detail; a null user or
        /// Detail throws NullReferenceException, and images, time zone, rights and every flag
        /// except Pending are left unset.
        /// </summary>
        internal User(UserV3 user)
        {
            Id = user.Id;
            DisplayName = user.DisplayName;
            AvatarKey = user.AvatarKey;
            Role = user.Role;

            // Details
            EmailAddress = user.Detail.Email;
            Title = user.Detail.Title;
            PhoneNumber = user.Detail.PhoneNumber;
            Pending = user.Detail.Pending;
            EmployeeNumber = user.Detail.EmployeeNumber;
        }

        #region v1 User API Model Properties
        [JsonProperty(PropertyName = "id")]
        public long Id { get; set; }

        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "emailAddress")]
        public string EmailAddress { get; set; }

        [JsonProperty(PropertyName = "phoneNumber")]
        public string PhoneNumber { get; set; }

        [JsonProperty(PropertyName = "deskPhoneNumber")]
        public string DeskPhoneNumber { get; set; }

        [JsonProperty(PropertyName = "imageThumb")]
        public string ImageThumb { get; set; }

        [JsonProperty(PropertyName = "imageFull")]
        public string ImageFull { get; set; }

        [JsonProperty(PropertyName = "imageMicro")]
        public string ImageMicro { get; set; }

        [JsonProperty(PropertyName = "imageOriginal")]
        public string ImageOriginal { get; set; }

        [JsonProperty(PropertyName = "image600")]
        public string Image600 { get; set; }

        [JsonProperty(PropertyName = "accepted")]
        public bool Accepted { get; set; }

        [JsonProperty(PropertyName = "userType")]
        public string UserType { get; set; }

        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "timeZone")]
        public string TimeZone { get; set; }

        [JsonProperty(PropertyName = "avatarKey")]
        public string AvatarKey { get; set; }

        [JsonProperty(PropertyName = "employeeNumber")]
        public string EmployeeNumber { get; set; }

        [JsonProperty(PropertyName = "modified")]
        public long Modified { get; set; }

        [JsonProperty(PropertyName = "created")]
        public long Created { get; set; }

        [JsonProperty(PropertyName = "role")]
        public string Role { get; set; }

        /// <summary>
        /// A JSON null is skipped on reading, leaving RoleId at 0 rather than failing conversion to
        /// long.
        /// </summary>
        [JsonProperty(PropertyName = "roleId", NullValueHandling = NullValueHandling.Ignore)]
        public long RoleId { get; set; }

        [JsonProperty(PropertyName = "rights")]
        public int Rights { get; set; }

        [JsonProperty(PropertyName = "active")]
        public bool Active { get; set; }

        [JsonProperty(PropertyName = "anonymous")]
        public bool Anonymous { get; set; }

        [JsonProperty(PropertyName = "pending")]
        public bool Pending { get; set; }

        [JsonProperty(PropertyName = "systemUser")]
        public bool SystemUser { get; set; }
        #endregion v1 User API Model Properties

        /// <summary>
        /// These have no JsonProperty attributes, so by default Newtonsoft.Json keys them by their
        /// C# names.
        /// </summary>
        public bool DataAccessEnabled { get; set; }
        public bool NotifyOnSuccess { get; set; }
        public bool NotifyOnFail { get; set; }

        /// <summary>
        /// Converts Modified directly, with no scaling, and the setter writes back to Modified,
        /// which is what serializes.
        /// </summary>
        [JsonIgnore]
        public DateTime UserUpdatedDateTimeUtc
        {
            get
            {
                return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(Modified);
            }

            set
            {
                Modified = DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value);
            }
        }

        /// <summary>
        /// Derived from the UTC view on each read, and it has no setter.
        /// </summary>
        [JsonIgnore]
        public DateTime UserUpdatedDateTimeLocal
        {
            get
            {
                return UserUpdatedDateTimeUtc.ToLocalTime();
            }
        }

        /// <summary>
        /// Same round trip, over Created.
        /// </summary>
        [JsonIgnore]
        public DateTime UserCreatedDateTimeUtc
        {
            get
            {
                return DateTimeUnixTimestampHelpers.FromUnixTimestampExtended(Created);
            }

            set
            {
                Created = DateTimeUnixTimestampHelpers.ToUnixTimestampExtended(value);
            }
        }

        [JsonIgnore]
        public DateTime UserCreatedDateTimeLocal
        {
            get
            {
                return UserCreatedDateTimeUtc.ToLocalTime();
            }
        }

        /// <summary>
        /// Formats as "name &lt;email&gt;"; a null part formats as empty, so a user without an
        /// email gives "name &lt;&gt;".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} <{1}>", DisplayName, EmailAddress);
        }

        /// <summary>
        /// Requires the exact same runtime type, so a subclass instance never equals a User with
        /// the same Id, and two users both left at Id 0 compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (System.Object.ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return ((User)obj).Id == this.Id;
        }

        /// <summary>
        /// Matches Equals by hashing only Id, so users that compare equal also share a hash code.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }
    }
}
