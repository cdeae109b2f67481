/*
 * Parses positional strings for adding or updating a user and validates them against a fixed set
 * of user types. A shared static dictionary, filled lazily by Initialize, maps lowercase type
 * names to their canonical spelling, and both the constructor and GetRole fill it before use. The
 * constructor checks full name, email and type in that order, stopping at the first failure. Only
 * then does it check that an employee number, when given, parses as a number. ToObjectList returns
 * the parsed values without the error text.
 */
using SellaLor.Model.User;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SylaTra.Domain
{
    public class AddUserOptions
    {
        public String ID { get; private set; }
        public String FullName { get; private set; }
        public String EmailAddress { get; private set; }
        public String UserType { get; private set; }
        public String Title { get; private set; }
        public String PhoneNumber { get; private set; }
        public String EmployeeNumber { get; private set; }
        public String AddGroupIdOrName { get; private set; }
        public String RemoveGroupIdOrName { get; private set; }
        public String Password { get; private set; }
        public String ErrorMessage { get; private set; }

        /// <summary>
        /// Keys are lowercase so lookups after ToLower are case-insensitive. The values hold the
        /// spelling that GetRole returns.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> _validUserTypes;

        public AddUserOptions(List<string> options, bool isUpdateUser = false)
        {
            Initialize();

            this.ErrorMessage = string.Empty;
            this.FullName = GetValue(options, 0);
            this.EmailAddress = GetValue(options, 1);
            this.UserType = GetValue(options, 2);
            this.Title = GetValue(options, 3);
            this.PhoneNumber = GetValue(options, 4);
            this.EmployeeNumber = GetValue(options, 5);
            this.AddGroupIdOrName = GetValue(options, 6);
            // Updates take an extra slot: slot 7 becomes the group to remove and the password
            // moves to slot 8. On add, RemoveGroupIdOrName stays null.
            if (isUpdateUser)
            {
                this.RemoveGroupIdOrName = GetValue(options, 7);
                this.Password = GetValue(options, 8);
            }
            else
            {
                this.Password = GetValue(options, 7);
            }

            if (string.IsNullOrEmpty(this.FullName))
            {
                this.ErrorMessage = "Error - 'Full Name' is required when adding a user";
                return;
            }
            else if (string.IsNullOrEmpty(this.EmailAddress))
            {
                this.ErrorMessage = "Error - 'Email Address' is required when adding a user";
                return;
            }
            else if (string.IsNullOrEmpty(this.UserType))
            {
                this.ErrorMessage = "Error - 'User Type' is required when adding a user";
                return;
            }
            else if (!_validUserTypes.ContainsKey(this.UserType.ToLower()))
            {
                this.ErrorMessage = string.Format("Error - '{0}' is not a valid 'User Type'.  Please use one of the following: {1}", this.UserType, string.Join(", ", _validUserTypes.Keys));
                return;
            }

            // Reached only when the checks above passed. long.Parse accepts "00123" and "-5" but
            // rejects "12a" or a value beyond the range of long, and either rejection sets the
            // error.
            if (!string.IsNullOrEmpty(this.EmployeeNumber))
            {
                try
                {
                    var l = long.Parse(this.EmployeeNumber);
                }
                catch (Exception)
                {
                    this.ErrorMessage = string.Format("Error - '{0}' is not a valid employee number.  It must be a number.", this.EmployeeNumber);
                    return;
                }
            }
        }

        /// <summary>
        /// Maps a role in any casing to its canonical form, so "ADMIN" returns "Admin". Null, empty
        /// or unknown roles return null.
        /// </summary>
        public static string GetRole(string role)
        {
            if (string.IsNullOrEmpty(role))
            {
                return null;
            }

            Initialize();

            if (_validUserTypes.TryGetValue(role.ToLower(), out string r))
            {
                return r;
            }

            return null;
        }

        private static void Initialize()
        {
            // Fills the table only when it is absent or empty, so repeated calls leave it
            // unchanged.
            if (_validUserTypes == null || _validUserTypes.Count <= 0)
            {
                _validUserTypes = new Dictionary<string, string>(5);
                _validUserTypes.Add("admin", "Admin");
                _validUserTypes.Add("privileged", "Privileged");
                _validUserTypes.Add("editor", "Editor");
                _validUserTypes.Add("participant", "Participant");
                _validUserTypes.Add("social", "Social");
            }
        }

        private String GetValue(List<string> options, int index)
        {
            if (index >= options.Count || index <= -1)
            {
                return "";
            }

            var value = options[index];
            if (String.IsNullOrEmpty(value))
            {
                return null; // no change
            }
            else if (value.Trim().StartsWith("[") && value.Trim().EndsWith("]"))
            {
                return "";
            }

            return value.Trim();
        }

        public List<object> ToObjectList()
        {
            var data = new List<object>(9);
            var properties = this.GetType().GetProperties();
            foreach (var property in properties)
            {
                if (property.Name != "ErrorMessage")
                {
                    data.Add(property.GetValue(this, null));
                }
            }
            return data;
        }
    }
}
