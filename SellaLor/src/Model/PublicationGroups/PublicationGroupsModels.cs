/*
 * Models publication groups as exchanged in JSON: a listing that combines data source info, page
 * info, group summaries and one spec; the spec's filters and recipient groups; and a payload for
 * creating a group. Group gathers unmapped JSON members into RawVars and, on the first read of
 * Vars, parses the first entry into a Vars object. Vars walks that JSON text and builds one
 * Variable per non-empty named entry, with its values and two flags. Group.Vars and every Variable
 * property are marked ignored, so when writing, variables travel only through RawVars.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SellaLor.Model.PublicationGroups
{
    #region PubGroup
    public class PubGroup
    {
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        /// <summary>
        /// The key is Title with a capital T. Json.NET falls back to a case-insensitive match when
        /// reading, but writes Title.
        /// </summary>
        [JsonProperty(PropertyName = "Title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title { get; set; }
    }
    #endregion

    #region PublicationGroup
    public class PublicationGroup
    {
        [JsonProperty(PropertyName = "dataSourceInfo", NullValueHandling = NullValueHandling.Ignore)]
        public List<DataSourceInfo> DataSourceInfo { get; set; }

        [JsonProperty(PropertyName = "pageInfo", NullValueHandling = NullValueHandling.Ignore)]
        public List<PageInfo> PageInfo { get; set; }

        /// <summary>
        /// The JSON member specs fills a list of PubGroup summaries, while spec below fills one
        /// SpecDetails.
        /// </summary>
        [JsonProperty(PropertyName = "specs", NullValueHandling = NullValueHandling.Ignore)]
        public List<PubGroup> PublicationGroups { get; set; }

        [JsonProperty(PropertyName = "spec", NullValueHandling = NullValueHandling.Ignore)]
        public SpecDetails SpecDetails { get; set; }

    }

    public class DataSourceInfo
    {
        [JsonProperty(PropertyName = "dataSourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string DataSourceId { get; set; }

        [JsonProperty(PropertyName = "dataSourceType", NullValueHandling = NullValueHandling.Ignore)]
        public string DataSourceType { get; set; }

        [JsonProperty(PropertyName = "dataSourceName", NullValueHandling = NullValueHandling.Ignore)]
        public string DataSourceName { get; set; }

        [JsonProperty(PropertyName = "displayType", NullValueHandling = NullValueHandling.Ignore)]
        public string DisplayType { get; set; }

        /// <summary>
        /// Written as ProviderType with a capital P, unlike the camel-case keys around it.
        /// </summary>
        [JsonProperty(PropertyName = "ProviderType", NullValueHandling = NullValueHandling.Ignore)]
        public string ProviderType { get; set; }
    }

    public class PageInfo
    {
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public Int32 PageInfoId { get; set; }

        [JsonProperty(PropertyName = "title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "dataSources", NullValueHandling = NullValueHandling.Ignore )]
        public List<string> DataSourceIds { get; set; }
    }
    #endregion

    #region SpecDetails
    public class Filter
    {
        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "column", NullValueHandling = NullValueHandling.Ignore)]
        public string Column { get; set; }

        [JsonProperty(PropertyName = "dataSourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string DataSourceId { get; set; }

        [JsonProperty(PropertyName = "implicit", NullValueHandling = NullValueHandling.Ignore)]
        public string Implicit { get; set; }
    }

    public class Group
    {
        public Group()
        {
            _vars = null;
            _varsFetched = false;
        }

        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "emails", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Emails { get; set; }

        [JsonProperty(PropertyName = "groupIds", NullValueHandling = NullValueHandling.Ignore)]
        public List<System.Int64> GroupIds { get; set; }

        // JSON property will be null when coming in on the returned object.
        // Resolve the null JSON property value by mapping into Vars as the value
        [JsonExtensionData]
        [JsonProperty(PropertyName = "vars", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, JToken> RawVars { get; set; }

        // JSON ignore - it's a helper property to resolve raw ext data into a defined object
        private Vars _vars;
        /// <summary>
        /// Set once Vars has been computed, even when the result is null. An empty RawVars is
        /// therefore not rechecked, and entries added to RawVars after the first read are never
        /// parsed.
        /// </summary>
        private bool _varsFetched;
        [JsonIgnore]
        public Vars Vars
        {
            get
            {
                if (!_varsFetched)
                {
                    if (this.RawVars != null && this.RawVars.Count > 0)
                    {
                        // Only the first entry RawVars enumerates is read. Its JToken is written
                        // back to JSON text and re-parsed by Vars, and any further entries are not
                        // looked at.
                        _vars = new Vars(this.RawVars[this.RawVars.Keys.First()].ToString());
                    }
                    _varsFetched = true;
                }
                return _vars;
            }
        } 
    } 

    /// <summary>
    /// Mirrors the fields of CreatePublicationGroup except sources. Id and LandingPage are ints, so
    /// a missing value reads as 0, and the Ignore setting never omits them when written.
    /// </summary>
    public class SpecDetails
    {
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }
        
        [JsonProperty(PropertyName = "title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "landingPage", NullValueHandling = NullValueHandling.Ignore)]
        public int LandingPage { get; set; }

        [JsonProperty(PropertyName = "pages", NullValueHandling = NullValueHandling.Ignore)]
        public List<System.Int64> PageIds { get; set; }

        [JsonProperty(PropertyName = "filters", NullValueHandling = NullValueHandling.Ignore)]
        public List<Filter> Filters { get; set; }

        [JsonProperty(PropertyName = "groups", NullValueHandling = NullValueHandling.Ignore)]
        public List<Group> Groups { get; set; }
    }

    public class Vars
    {
        /// <summary>
        /// Expects an object whose members are variable names, each mapped to an object of
        /// settings. Example: {"region":{"values":["east","west"],"caseInsensitive":true}} yields
        /// one Variable named region with values east and west, CaseInsensitive true and Wildcard
        /// false.
        /// </summary>
        public Vars(string json)
        {
            Variables = new List<Variable>();

            // The JSON text null gives a null dictionary and leaves Variables empty; text that is
            // not an object of objects makes this call throw.
            var vars = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, object>>>(json);
            if (vars != null && vars.Count > 0)
            {
                foreach (var varName in vars.Keys)
                {
                    // A variable whose value is null or an empty object is skipped, so Variables
                    // can hold fewer entries than the JSON has members.
                    if (vars[varName] != null && vars[varName].Count > 0)
                    {
                        Variable variable = new Variable();
                        variable.Name = varName;
                        var varData = vars[varName];
                        if (varData != null && varData.Count > 0)
                        {
                            foreach (var key in varData.Keys)
                            {
                                // Keys are compared after ToLower, so Values, values and VALUES
                                // all match; keys other than the three handled here are ignored.
                                if (key.ToLower() == "values")
                                {
                                    // The array arrives as a Json.NET token inside the object
                                    // dictionary, so it is written back to text and deserialized
                                    // as a list of strings.
                                    variable.AddValues(JsonConvert.DeserializeObject<List<string>>(varData[key].ToString()));
                                }
                                else if (key.ToLower() == "caseinsensitive")
                                {
                                    // Convert.ToBoolean accepts a JSON bool, the strings true or
                                    // false in any case, or a number, where nonzero is true. Other
                                    // text such as yes throws FormatException.
                                    variable.CaseInsensitive = Convert.ToBoolean(varData[key]);
                                }
                                else if (key.ToLower() == "wildcard")
                                {
                                    variable.Wildcard = Convert.ToBoolean(varData[key]);
                                }                                
                            }
                        }

                        Variables.Add(variable);
                    }
                }
            }
        }

        [JsonIgnore]
        public List<Variable> Variables { get; private set; }
    }

    /// <summary>
    /// A plain holder built by Vars. Every property is ignored by Json.NET, so a serialized
    /// Variable is written as an empty object.
    /// </summary>
    public class Variable
    {
        public Variable()
        {
            Values = new List<string>();
            CaseInsensitive = false;
            Wildcard = false;
        }

        [JsonIgnore]
        public string Name { get; set; }

        [JsonIgnore]
        public List<string> Values { get; private set; }

        [JsonIgnore]
        public bool CaseInsensitive { get; set; }

        [JsonIgnore]
        public bool Wildcard { get; set; }

        /// <summary>
        /// Appends in order and keeps duplicates; a null list makes AddRange throw
        /// ArgumentNullException.
        /// </summary>
        public void AddValues(List<string> values)
        {
            Values.AddRange(values);
        }
    }
    #endregion

    #region CreatePublicationGroup
    /// <summary>
    /// Shares the SpecDetails shape and adds a sources list. Id is an int, so it is written as 0
    /// when unset rather than omitted.
    /// </summary>
    public class CreatePublicationGroup
    {
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }
        
        [JsonProperty(PropertyName = "title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "landingPage", NullValueHandling = NullValueHandling.Ignore)]
        public int LandingPage { get; set; }

        [JsonProperty(PropertyName = "pages", NullValueHandling = NullValueHandling.Ignore)]
        public List<System.Int64> PageIds { get; set; }

        [JsonProperty(PropertyName = "filters", NullValueHandling = NullValueHandling.Ignore)]
        public List<Filter> Filters { get; set; }

        [JsonProperty(PropertyName = "groups", NullValueHandling = NullValueHandling.Ignore)]
        public List<Group> Groups { get; set; }

        [JsonProperty(PropertyName = "sources", NullValueHandling = NullValueHandling.Ignore)]
        public List<Sources> _Sources {get; set;}

        /// <summary>The embedded class for Sources property.</summary>
        public class Sources
        {
            /// <summary>
            /// Each Sources entry is written with all, ds and fields. All is a bool, so false is
            /// always written rather than omitted.
            /// </summary>
            [JsonProperty(PropertyName = "all", NullValueHandling = NullValueHandling.Ignore)]
            public bool All { get; set; }

            [JsonProperty(PropertyName = "ds", NullValueHandling = NullValueHandling.Ignore)]
            public DataSourceInfo DS { get; set; }

            [JsonProperty(PropertyName = "fields", NullValueHandling = NullValueHandling.Ignore)]
            public List<System.Int64> Fields { get; set; }
        }
    }

    #endregion
}
