/*
 * Describes a tabular data layout as an ordered list of typed columns plus a list of single-entry
 * string dictionaries, and serializes both to JSON through Newtonsoft under lower-case names.
 * DecorateSchema rebuilds Objects from the column flags, writing upsert-key columns as "Identity"
 * entries and encrypted columns as "Encrypted" entries. InitSchema reads the "Identity" entries
 * back and flags the columns they name. Schema equality compares the columns position by position
 * and ignores Objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Formatting = Newtonsoft.Json.Formatting;

namespace SellaLor.Model.Data
{
    public class Schema
    {
        /// <summary>
        /// Order puts "columns" ahead of "objects" in the JSON output.
        /// </summary>
        [JsonProperty(PropertyName = "columns", Order = 1)]
        public List<Column> Columns { get; set; }

        /// <summary>
        /// Each dictionary holds one entry, keyed "Identity" or "Encrypted", whose value is a
        /// column name, as DecorateSchema builds it.
        /// </summary>
        [JsonProperty(PropertyName = "objects", Order = 2)]
        public List<Dictionary<string, string>> Objects { get; set; }

        public class Metadata
        {
            [JsonProperty(PropertyName = "isEncrypted")]
            public bool Encrypted { get; set; }
            /// <summary>
            /// A null value is left out of the JSON, so an unset flag writes no key at all.
            /// </summary>
            [JsonProperty(PropertyName = "isRequired", NullValueHandling = NullValueHandling.Ignore)]
            public bool? Required { get; set; }
            [JsonProperty(PropertyName = "validateType", NullValueHandling = NullValueHandling.Ignore)]
            public bool? ValidateType { get; set; }
            /// <summary>
            /// Only Encrypted takes part in equality and hashing, so two Metadata that differ only
            /// in Required or ValidateType compare equal.
            /// </summary>
            protected bool Equals(Metadata other)
            {
                return Encrypted.Equals(other.Encrypted);
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                // The types must match exactly, so an instance of a derived type never equals a
                // plain Metadata.
                if (obj.GetType() != this.GetType()) return false;
                return Equals((Metadata)obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    return (Encrypted.GetHashCode());
                }
            }
        };

        public class Column
        {
            public Column()
            {
                // A new column starts out unencrypted; AddColumn replaces this with whatever
                // metadata it is given, including null.
                Metadata = new Metadata {Encrypted = false};
            }

            [JsonProperty("id")]
            public string ID {
                get
                {
                    // A null or empty ID falls back to Name and is stored, so a later change to
                    // Name does not change it; a column named "sku" with no ID reports the ID
                    // "sku".
                    if (String.IsNullOrEmpty(_ID)) _ID = Name;
                    return _ID;
                }
                set
                {
                    _ID = value;
                }
            }

            [JsonProperty(PropertyName = "name")]
            public string Name { get; set; }

            [JsonProperty(PropertyName = "type")]
            [JsonConverter(typeof(StringEnumConverter))]
            public DataType Type { get; set; }

            [JsonProperty(PropertyName = "metadata", NullValueHandling = NullValueHandling.Ignore)]
            public Metadata Metadata { get; set; }

            /// <summary>
            /// InitSchema sets this from "Identity" entries, and DecorateSchema writes it back out
            /// as one.
            /// </summary>
            public bool UpsertKey { get; set; }

            private string _ID = null;
            protected bool Equals(Column other)
            {
                if (other == null) return false;
                // ID is read through its getter, so a column with no ID equals one whose ID
                // matches its Name; Metadata equality looks only at Encrypted.
                return string.Equals(Name, other.Name) && string.Equals(ID, other.ID) && Type == other.Type && Equals(Metadata, other.Metadata) && UpsertKey == other.UpsertKey;
            }

            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                if (!(obj is Column)) return false;
                return Equals((Column)obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    int hashCode = (Name != null ? Name.GetHashCode() : 0);
                    hashCode = (hashCode * 397) & (ID != null ? ID.GetHashCode() : 0);
                    hashCode = (hashCode * 397) ^ (int)Type;
                    hashCode = (hashCode * 397) ^ (Metadata != null ? Metadata.GetHashCode() : 0);
                    return hashCode;
                }
            }
        };

        public Schema()
        {
            Columns = new List<Column>();
            Objects = new List<Dictionary<string, string>>();
        }

        public void InitSchema()
        {
            // Nothing happens if either list is missing; this method only sets UpsertKey flags and
            // never clears ones already set.
            if (Objects == null || Columns == null) return;
            foreach (var objects in Objects)
            {
                if (objects.ContainsKey("Identity"))
                {
                    // Matching is by exact, case-sensitive Name, not by ID; only the first column
                    // with that name is flagged, and a name with no match is ignored.
                    var firstOrDefault = Columns.FirstOrDefault(col => col.Name.Equals(objects["Identity"]));
                    if (firstOrDefault != null)
                        firstOrDefault.UpsertKey = true;
                }
            }
        }

        public void DecorateSchema()
        {
            if (Columns == null) return;
            // Objects is replaced rather than appended to, so any earlier entries are dropped. For
            // example, an encrypted upsert-key column "Id" yields {"Identity":"Id"} followed by
            // {"Encrypted":"Id"}.
            Objects = new List<Dictionary<string, string>> { };
            foreach (var column in Columns)
            {
                if (column.UpsertKey)
                {
                    Objects.Add(new Dictionary<string, string> { { "Identity", column.Name } });
                }
                if (column.Metadata != null && column.Metadata.Encrypted)
                {
                    Objects.Add(new Dictionary<string, string> { { "Encrypted", column.Name } });
                }
            }
        }

        public Column AddColumn(string name, DataType dataType, Metadata metadata)
        {
            // The ID is a new GUID in hyphenated 36-character form.
            return AddColumn(name, dataType, metadata, Guid.NewGuid().ToString("D"));
        }

        public Column AddColumn(string name, DataType dataType, Metadata metadata, string id)
        {
            // Restores the list if it has been set to null.
            Columns = Columns ?? new List<Column>();
            var col = new Column
            {
                Name = name,
                Type = dataType,
                Metadata = metadata,
                ID = id
            };

            Columns.Add(col);

            return col;
        }

        private bool Equals(Schema other)
        {
            if (other == null) return false;
            // Only Columns is compared, in order, so the same columns in a different order make
            // two schemas unequal; Objects is not compared.
            if (other.Columns.Count != Columns.Count) return false;

            for (int i = 0; i < other.Columns.Count; i++)
            {
                var otherCol = other.Columns[i];
                var myCol = Columns[i];

                if (otherCol.Equals(myCol) == false) return false;
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((Schema)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (Columns != null ? Columns.GetHashCode() : 0);
            }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            for (var i = 0; i < Columns.Count; i++)
            {
                var col = Columns[i];
                // Numbering starts at 1; a second column "Price" flagged as upsert key gives "2:
                // Price (type name) [UPSERT_KEY]" on a line of its own.
                sb.AppendFormat("{0}: {1} ({2})", i + 1, col.Name, col.Type.ToString());
                if (col.Metadata != null && col.Metadata.Encrypted)
                {
                    sb.Append(" [ENCRYPTED]");
                }

                if (col.UpsertKey)
                {
                    sb.Append(" [UPSERT_KEY]");
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }
    }
}
