/*
 * Turns a positional list of option strings into a card request whose only value, slot 0, becomes
 * DataSetId. Unlike the other option classes, it never sets an error message.
 */
using System;
using System.Collections.Generic;

namespace SylaTra.Domain
{
    public class AddCardOptions
    {
        public String DataSetId { get; private set; }
        public String ErrorMessage { get; private set; }

        public AddCardOptions(List<string> options)
        {
            Initialize();

            this.ErrorMessage = string.Empty;
            this.DataSetId = GetValue(options, 0);
        }

        private static void Initialize()
        {
        }

        /// <summary>
        /// A missing slot gives "", a null or empty entry gives null, and a trimmed entry wrapped
        /// in brackets such as " [DataSet Id] " gives "". Anything else is trimmed, so " abc12 "
        /// becomes "abc12".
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

        /// <summary>
        /// Collects every public property value except ErrorMessage by reflection, which here
        /// yields a one-element list holding DataSetId.
        /// </summary>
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
