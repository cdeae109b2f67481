/*
 * A page node in JSON whose id can arrive as either "id" or "pageId", with pages nesting through
 * Children into a tree. Both id properties read and write one backing field.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Resource
{
    /// <summary>
    /// A page entity
    /// </summary>
    public class Page 
    {
        /// <summary>
        /// Single store behind both Id and PageId: setting either changes the other, and a JSON
        /// object carrying both keys keeps whichever is read last.
        /// </summary>
        private string _pageId;

        /// <summary>
        /// Serialized as "id"; when _pageId is set, the output carries the same string under both
        /// "id" and "pageId".
        /// </summary>
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id 
        {
            get 
            {
                return _pageId;
            } 
            set 
            {
                _pageId = value;
            }
        }

        /// <summary>
        /// The id of the byStreams, page, frame, or asset
        /// </summary>
        /// <returns>pageId. integer</returns>
        [JsonProperty(PropertyName = "pageId", NullValueHandling = NullValueHandling.Ignore)]
        public string PageId
        {
            // Same field as Id, so a payload using only "pageId" still fills Id.
            get
            {
                return _pageId;
            }
            set
            {
                _pageId = value;
            }
        }

        /// <summary>
        /// The id of the parent of byStreams, page, frame, or asset
        /// </summary>
        /// <returns>parentPageId. integer</returns>
        [JsonProperty(PropertyName = "parentPageId", NullValueHandling = NullValueHandling.Ignore)]
        public long? ParentPageId { get; set; }

        [JsonProperty(PropertyName = "ssConfigurationId", NullValueHandling = NullValueHandling.Ignore)]
        public string SSConfigurationId { get; set; }

        [JsonProperty(PropertyName = "title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title { get; set; }

        /// <summary>
        /// Value types are never null, so Locked, SharedView, PageVisible and Owner are always
        /// written, as false or 0 when unset.
        /// </summary>
        [JsonProperty(PropertyName = "locked", NullValueHandling = NullValueHandling.Ignore)]
        public bool Locked { get; set; }

        [JsonProperty(PropertyName = "sharedView", NullValueHandling = NullValueHandling.Ignore)]
        public bool SharedView { get; set; }

        [JsonProperty(PropertyName = "pageVisible", NullValueHandling = NullValueHandling.Ignore)]
        public bool PageVisible { get; set; }

        [JsonProperty(PropertyName = "owner", NullValueHandling = NullValueHandling.Ignore)]
        public int Owner { get; set; }

        [JsonProperty(PropertyName = "ownerName", NullValueHandling = NullValueHandling.Ignore)]
        public string OwnerName { get; set; }

        /// <summary>
        /// Each child is a full Page, so the tree can be any depth; a null Children is left out.
        /// </summary>
        [JsonProperty(PropertyName = "children", NullValueHandling = NullValueHandling.Ignore)]
        public List<Page> Children { get; set; }
    }

}
