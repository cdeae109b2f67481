/*
 * Builds a policy-creation request from up to ten positional option strings and validates it. The
 * constructor reads each slot through GetValue, which turns bracketed placeholders and absent
 * slots into empty strings. It then checks the required fields and leaves the first failure in
 * ErrorMessage, so an empty ErrorMessage means the request passed. ToObjectList then returns the
 * parsed values to the caller.
 */
using System;
using System.Collections.Generic;

namespace SylaTra.Domain
{
    public class AddCreatePolicyOptions
    {
        public String PDPPolicyName { get; private set; }
        public String PDPPolicyId { get; private set; }
        public String DataSetId { get; private set; }
        public String DataSetName { get; private set; }
        public String FilterFieldName { get; private set; }
        public String FilterFieldValue { get; private set; }
        public String UserId { get; private set; }
        public String UserName { get; private set; }
        public String UserGroupId { get; private set; }
        public String UserGroupName { get; private set; }

        public String ErrorMessage { get; private set; }

        public AddCreatePolicyOptions(List<string> options)
        {
            Initialize();

            this.ErrorMessage = string.Empty;
            // Slots are read in this order, which differs from the property declarations: data set
            // id, data set name, policy id, policy name, filter field, filter value, user id, user
            // name, group id, group name.
            this.DataSetId = GetValue(options, 0);
            this.DataSetName = GetValue(options, 1);
            this.PDPPolicyId = GetValue(options, 2); // PDPPolicyId is required to add datasets to a filter
            this.PDPPolicyName = GetValue(options, 3);
            this.FilterFieldName = GetValue(options, 4);
            this.FilterFieldValue = GetValue(options, 5);
            this.UserId = GetValue(options, 6);
            this.UserName = GetValue(options, 7);
            this.UserGroupId = GetValue(options, 8);
            this.UserGroupName = GetValue(options, 9);

            // Policy name, data set id, filter field name and filter value are required, checked
            // in that order; an "All Rows" filter has no value. The first missing one stops the
            // checks. The policy, user and group ids are not checked here.
            if (string.IsNullOrEmpty(this.PDPPolicyName))
            {
                this.ErrorMessage = "Error - 'Policy Name' is required when creating a Policy";
                return;
            }
            else if (string.IsNullOrEmpty(this.DataSetId))
            {
                this.ErrorMessage = "Error - 'Data Set Id' is required when creating a Policy";
                return;
            }
            else if (string.IsNullOrEmpty(this.FilterFieldName))
            {
                this.ErrorMessage = "Error - 'Filter Field Name' is required when creating a Policy";
                return;
            }
            else if (string.IsNullOrEmpty(this.FilterFieldValue) && this.FilterFieldName != "All Rows")
            {
                this.ErrorMessage = "Error - 'FilterField Value' is required when creating a Policy";
                return;
            }
        }

        private static void Initialize()
        {
        }

        /// <summary>
        /// An index past the list, as when only six options are passed and slot 9 is read, yields
        /// "". A null or empty entry yields null. "[Filter Value]" yields "", so a bracketed
        /// placeholder counts as missing in the checks above.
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
        /// Values come from reflection over the public properties minus ErrorMessage, so their
        /// order follows GetProperties, not the slot order the constructor read them in.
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
