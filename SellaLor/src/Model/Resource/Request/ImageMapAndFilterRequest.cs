using System.Collections.Generic;
using Newtonsoft.Json;

namespace SellaLor.Model.Resource.Request
{
    /// <summary>
    /// Provides the request structure for image maps and filters against card data 
    /// </summary>
    internal class ImageMapAndFilterRequest
    {
        /// <summary>
        /// The list is created here, so AddFilter can run on a fresh instance without a null check
        /// on Filters.
        /// </summary>
        public ImageMapAndFilterRequest()
        {
            // An empty list serializes as "filters": [] rather than being left out.
            Filters = new List<Filter> ();
        }

        /// <summary>
        /// Indicates if an image map is to be returned.
        /// </summary>
        [JsonProperty(PropertyName = "imageMap")]
        public bool ImageMap { get; set; }

        /// <summary>
        /// Enumeration of Filters defined by the Melletra Filter class
        /// </summary>
        [JsonProperty(PropertyName = "filters")]
        public List<Filter> Filters { get; set; }

        /// <summary>
        /// Adds the named filter to the filter list if the filter item is not null
        /// </summary>
        /// <param name="filter">Field to add to the filter structure. System ignores the filter if it is null</param>
        public void AddFilter(Filter filter)
        {
            // Null filters are skipped silently; duplicates are still added.
            if (filter != null)
            {
                // Fails if Filters has been set to null after construction.
                this.Filters.Add(filter);
            }
        }
    }
}
