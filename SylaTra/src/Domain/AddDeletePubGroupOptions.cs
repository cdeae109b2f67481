/*
 * Parses up to three positional strings (group id, title and contents) into a request about a
 * publication group, and requires only the id. A missing, empty or bracketed id leaves a message
 * in ErrorMessage, while the title and contents are never checked. ToObjectList returns the parsed
 * values without the error text.
 */
using System;
using System.Collections.Generic;

namespace SylaTra.Domain
{
    public class AddDeletePubGroupOptions
    {
        public String PublicationGroupId { get; private set; }
        public String PublicationGroupTitle { get; private set; }
        public String PublicationGroupContents { get; private set; }

        public String ErrorMessage { get; private set; }

        public AddDeletePubGroupOptions(List<string> options)
        {
            Initialize();

            this.ErrorMessage = string.Empty;
            this.PublicationGroupId = GetValue(options, 0);
            this.PublicationGroupTitle = GetValue(options, 1);
            this.PublicationGroupContents = GetValue(options, 2);

            // Both null and "" fail here, so an empty entry, a slot beyond the list and a
            // placeholder like "[Id]" are all rejected.
            if (string.IsNullOrEmpty(this.PublicationGroupId))
            {
                this.ErrorMessage = "Error - 'Publication Group Id' is required when sharing a page";
                return;
            }
        }

        private static void Initialize()
        {
        }

        /// <summary>
        /// Trimming happens before the bracket test, so " [Title] " counts as a placeholder and
        /// becomes "".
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
