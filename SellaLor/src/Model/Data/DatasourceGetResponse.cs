/*
 * Receives a data source lookup, with the source under "dataSource" and status details under
 * "_metaData". The nested types mix conventions. DataSourceStatus and ScheduledUpdate have no
 * attributes, take their keys from their lowercase property names, and keep most values as
 * strings. DatasourceStatusV2 maps the same status keys to longs.
 */
using SellaLor.Utils;
using Newtonsoft.Json;
using System;

namespace SellaLor.Model.Data
{
    internal class DatasourceGetResponse
    {
        /// <summary>
        /// percent and rowCount are kept as strings here, while lastUpdate alone is read as a long.
        /// </summary>
        public class DataSourceStatus
        {
            public string state { get; set; }
            public string percent { get; set; }
            public string rowCount { get; set; }
            public long lastUpdate { get; set; }
        }

        public class ScheduledUpdate
        {
            public string secondsUntilNext { get; set; }
            public string secondsOverdue { get; set; }
        }


        /// <summary>
        /// Maps the same four keys as DataSourceStatus, all as numbers; MetaDataV2 uses
        /// DataSourceStatus rather than this type.
        /// </summary>
        public class DatasourceStatusV2
        {
            [JsonProperty(PropertyName = "state")]
            public long State { get; set; }

            [JsonProperty(PropertyName = "percent")]
            public long Percent { get; set; }

            [JsonProperty(PropertyName = "rowCount")]
            public long RowCount { get; set; }

            [JsonProperty(PropertyName = "lastUpdate")]
            public long LastUpdatedUnixTimestampExtendedUtc { get; set; }
        }

        /// <summary>
        /// Unlike Datasource, created is a DateTime parsed by Newtonsoft.Json from the JSON value.
        /// lastTouched and lastUpdated stay raw nullable longs, and the owner comes only as a
        /// numeric id.
        /// </summary>
        public class DatasourceV2
        {
            [JsonProperty(PropertyName = "dataSourceId")]
            public string Id { get; set; }
            [JsonProperty(PropertyName = "dataSourceName")]
            public string Name { get; set; }
            [JsonProperty(PropertyName = "displayType")]
            public string DisplayType { get; set; }
            [JsonProperty(PropertyName = "dataSourceType")]
            public string Type { get; set; }
            [JsonProperty(PropertyName = "dataSourceDescription")]
            public string Description { get; set; }
            [JsonProperty(PropertyName = "responsibleUserId", NullValueHandling = NullValueHandling.Ignore)]
            public long? OwnerId { get; set; }
            [JsonProperty(PropertyName = "created")]
            public DateTime CreatedDateTimeUtc { get; set; }
            [JsonProperty(PropertyName = "lastTouched")]
            public long? LastTouchedUnixTimestampExtendedUtc { get; set; }
            [JsonProperty(PropertyName = "lastUpdated")]
            public long? LastUpdatedUnixTimestampExtendedUtc { get; set; }
        }

        public class MetaDataV2
        {
            [JsonProperty(PropertyName = "dataSourceStatus")]
            public DataSourceStatus dataSourceStatus { get; set; }

            [JsonProperty(PropertyName = "scheduledUpdate")]
            public ScheduledUpdate scheduledUpdate { get; set; }
        }   

        [JsonProperty(PropertyName = "_metaData")]
        public MetaDataV2 MetaData { get; set; }

        [JsonProperty(PropertyName = "dataSource")]
        public DatasourceV2 Datasource { get; set; }
    }

}
