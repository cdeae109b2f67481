/*
 * Shape of a card template in JSON: CardTemplate holds one Template, which holds one Card, beside
 * a list of Dependency entries giving source ids and types. The Card carries its metadata and a
 * list of Subscriptions, each naming a data source and a component along with a query. Null
 * reference members are left out when written; bool and int members are always written.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Resource.Templates
{

    /// <summary>
    /// Subscription
    /// </summary>
    public class Subscription
    {

        /// <summary>
        /// Id of the data source the subscription reads from, kept as a string.
        /// </summary>
        [JsonProperty(PropertyName = "dataSourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string DataSourceId { get; set; }

        [JsonProperty(PropertyName = "componentName", NullValueHandling = NullValueHandling.Ignore)]
        public string ComponentName { get; set; }

        [JsonProperty(PropertyName = "active", NullValueHandling = NullValueHandling.Ignore)]
        public bool Active { get; set; }

        /// <summary>
        /// The query is held as a string, so its JSON content is not parsed by this model.
        /// </summary>
        [JsonProperty(PropertyName = "jsonQuery", NullValueHandling = NullValueHandling.Ignore)]
        public string JsonQuery { get; set; }
    }

    /// <summary>
    /// Component
    /// </summary>
    public class Component
    {
        // the component id within the group
        [JsonProperty(PropertyName = "componentName", NullValueHandling = NullValueHandling.Ignore)]
        public string ComponentName { get; set; }

        // Chart type to use
        [JsonProperty(PropertyName = "chartType", NullValueHandling = NullValueHandling.Ignore)]
        public string ChartType { get; set; }

        // Overrides
        [JsonProperty(PropertyName = "overrides", NullValueHandling = NullValueHandling.Ignore)]
        public Overrides Overrides { get; set; }
    }


    /// <summary>
    /// Card
    /// </summary>
    public class Card
    {
        /// <summary>
        /// Urn and Id both identify the card; Id is an int, so a missing "id" reads as 0 and 0 is
        /// written back.
        /// </summary>
        [JsonProperty(PropertyName = "urn", NullValueHandling = NullValueHandling.Ignore)]
        public string Urn { get; set; }

        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title { get; set; }

        /// <summary>
        /// Active, AllowTableDrill and Locked are plain bools, so each is written as false when
        /// unset rather than left out.
        /// </summary>
        [JsonProperty(PropertyName = "active", NullValueHandling = NullValueHandling.Ignore)]
        public bool Active { get; set; }

        [JsonProperty(PropertyName = "allowTableDrill", NullValueHandling = NullValueHandling.Ignore)]
        public bool AllowTableDrill { get; set; }

        [JsonProperty(PropertyName = "locked", NullValueHandling = NullValueHandling.Ignore)]
        public bool Locked { get; set; }

        /// <summary>
        /// Left out of the output when null.
        /// </summary>
        [JsonProperty(PropertyName = "metadata", NullValueHandling = NullValueHandling.Ignore)]
        public Metadata Metadata { get; set; }


        /// <summary>
        /// A null list keeps the key out, while an empty list writes [].
        /// </summary>
        [JsonProperty(PropertyName = "subscriptions", NullValueHandling = NullValueHandling.Ignore)]
        public List<Subscription> Subscriptions { get; set; }
    }


    /// <summary>
    /// Template
    /// </summary>
    public class Template
    {
        /// <summary>
        /// A template wraps exactly one card under the "card" key.
        /// </summary>
        [JsonProperty(PropertyName = "card", NullValueHandling = NullValueHandling.Ignore)]
        public Card Card { get; set; }
    }

    /// <summary>
    /// Dependency
    /// </summary>
    public class Dependency
    {

        /// <summary>
        /// Type, SourceId and DependencyType are all strings, so any value in the payload is
        /// accepted as is.
        /// </summary>
        [JsonProperty(PropertyName = "type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "sourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string SourceId { get; set; }

        [JsonProperty(PropertyName = "dependencyType", NullValueHandling = NullValueHandling.Ignore)]
        public string DependencyType { get; set; }
    }



    /// <summary>
    /// Card template retrieved from Card to Template service
    /// GET /template/template/{card id}
    /// </summary>
    public class CardTemplate
    {
        /// <summary>
        /// Holds the card structure, while the payload's top-level "sourceId" and "version" sit
        /// beside it.
        /// </summary>
        [JsonProperty(PropertyName = "template", NullValueHandling = NullValueHandling.Ignore)]
        public Template Template { get; set; }

        [JsonProperty(PropertyName = "sourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string SourceId { get; set; }

        [JsonProperty(PropertyName = "version", NullValueHandling = NullValueHandling.Ignore)]
        public string Version { get; set; }

        /// <summary>
        /// Stays null when the payload has no dependencies, since no constructor creates the list.
        /// </summary>
        [JsonProperty(PropertyName = "dependencies", NullValueHandling = NullValueHandling.Ignore)]
        public List<Dependency> Dependencies { get; set; }
    }
}
