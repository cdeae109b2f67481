/*
 * Parses up to eight positional strings describing a page in a publication group and the user and
 * group it involves, then validates them. The group id is checked before the page id, and the
 * first missing one sets ErrorMessage and ends the constructor. User and group fields are
 * optional. ToObjectList returns the parsed values, leaving out the error text.
 */
using System;
using System.Collections.Generic;

namespace SylaTra.Domain
{
    public class AddPageOptions
    {
        public String PublicationGroupId { get; private set; }
        public String PublicationGroupTitle { get; private set; }
        public String PublicationGroupPageId { get; private set; }
        public String PublicationGroupPageTitle { get; private set; }
        public String UserId { get; private set; }
        public String UserName { get; private set; }
        public String UserGroupId { get; private set; }
        public String UserGroupName { get; private set; }

        public String ErrorMessage { get; private set; }

        public AddPageOptions(List<string> options)
        {
            Initialize();

            this.ErrorMessage = string.Empty;
            this.PublicationGroupId = GetValue(options, 0);
            this.PublicationGroupTitle = GetValue(options, 1);
            this.PublicationGroupPageId = GetValue(options, 2);
            this.PublicationGroupPageTitle = GetValue(options, 3);
            // Slots 4 to 7 carry user id, user name, group id and group name, so a caller passing
            // only four options leaves all of them "".
            this.UserId = GetValue(options, 4);
            this.UserName = GetValue(options, 5);
            this.UserGroupId = GetValue(options, 6);
            this.UserGroupName = GetValue(options, 7);

            // With both ids missing, only the group id message is reported, since the checks stop
            // at the first failure.
            if (string.IsNullOrEmpty(this.PublicationGroupId))
            {
                this.ErrorMessage = "Error - 'Publication Group Id' is required when sharing a page";
                return;
            }
            else if (string.IsNullOrEmpty(this.PublicationGroupPageId))
            {
                this.ErrorMessage = "Error - 'Page Id' is required when sharing a page";
                return;
            }
        }

        private static void Initialize()
        {
        }

        /// <summary>
        /// Null or empty entries become null, while missing slots and bracketed placeholders become
        /// "". IsNullOrEmpty treats both alike in the checks above.
        /// </summary>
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
