/*
 * Builds a comment body for JSON: text content with tags and attachments, plus a user context
 * naming the resource it belongs to. The default constructor creates both nested objects, so the
 * text constructor and AddTag can write into them directly. Enum values reach the JSON through
 * ToString, so they appear as their names, such as "PAGE" or "CARD".
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Buzz
{
    public class BuzzComment
    {
        [JsonProperty(PropertyName = "content")]
        public BuzzContent Content { get; set; }

        [JsonProperty(PropertyName = "userContext")]
        public UserContect UserContext { get; set; }

        public BuzzComment()
        {
            this.Content = new BuzzContent();
            this.UserContext = new UserContect();
        }
        /// <summary>
        /// The type defaults to PAGE. Passing null skips the block, so UserContext keeps the "PAGE"
        /// set by its constructor and Id stays null even if resourceId was given. Example: new
        /// BuzzComment("hi", "42", ResourceType.CARD) gives Type "CARD" and Id "42".
        /// </summary>
        public BuzzComment(string text,string resourceId = null,ResourceType? type = SellaLor.Model.Buzz.BuzzComment.ResourceType.PAGE)
             : this()
        {
            this.Content.Text = text;

            if (type != null)
            {
                this.UserContext.Type = type.ToString();
                this.UserContext.Id = resourceId;
            }
            
        }
        public enum ResourceType { PAGE, CARD } ;
        public enum TagType { CARD, USER };

        /// <summary>
        /// Appends and never replaces, so two calls with the same id give two tags. Start and
        /// length are stored as given, with no check against the text. The object initializer runs
        /// on the parameterless Tag constructor, so IsSupport ends up false.
        /// </summary>
        public void AddTag(TagType type, string id, long start, long length, string prefix = "@")
        {
            Tag tag = new Tag()
            {
                Type = type.ToString(),
                Id = id,
                Prefix = prefix,
                Start = start,
                length = length
            };
            this.Content.Tags.Add(tag);
        }

        public class BuzzContent
        {
            public BuzzContent()
            {
                this.Tags = new List<Tag>();
                // Every BuzzContent starts with this fixed clientUID unless the caller overwrites
                // it.
                this.ClientId = "1517525543088_1873043024_441";
                this.Attachments = new List<string>();
            }
            [JsonProperty(PropertyName = "text")]
            public string Text { get; set; }
            [JsonProperty(PropertyName = "clientUID")]
            public string ClientId { get; set; }
            [JsonProperty(PropertyName = "tags")]
            public List<Tag> Tags { get; set; }
            [JsonProperty(PropertyName = "attachments")]
            public List<string> Attachments { get; set; }



        }

        public class UserContect {

            public UserContect()
            {
                this.Type = "PAGE";
            }
            
            [JsonProperty(PropertyName = "type")]
            public string Type { get; set; }
            [JsonProperty(PropertyName = "id")]
            public string Id { get; set; }
        }

        public class Tag
        {
            public Tag()
            {
                this.Type = "USER";
                this.Prefix = "@";
                this.IsSupport = false;
            }
                
            /// <summary>
            /// Does not chain to the parameterless constructor, so IsSupport is left at the bool
            /// default of false, and Type comes from the enum name rather than the "USER" default.
            /// </summary>
            public Tag(TagType type, string id, long start, long length, string prefix = "@")
            {
                this.Type = type.ToString();
                this.Id = id;
                this.Start = start;
                this.length = length;
                this.Prefix = prefix;
                
            }
            
            [JsonProperty(PropertyName = "type")]
            public string Type { get; set; }
            [JsonProperty(PropertyName = "id")]
            public string Id { get; set; }
            [JsonProperty(PropertyName = "prefix")]
            public string Prefix { get; set; }
            [JsonProperty(PropertyName = "start")]
            public long Start { get; set; }
            [JsonProperty(PropertyName = "length")]
            public long length { get; set; }
            [JsonProperty(PropertyName = "isSupport")]
            public bool IsSupport { get; set; }
        }
    }
}
