using Newtonsoft.Json;

namespace SellaLor.Model.Resource.Request
{
    /// <summary>
    /// Request body for a KPI card image; the type defaults to SVG.
    /// </summary>
    internal class KpiImageRequest
    {
        /// <summary>
        /// Default image type set by the constructor.
        /// </summary>
        public static readonly string Svg = "SVG";

        /// <summary>
        /// Format pattern; for example width 300 and height 200 give "width:300:height:200".
        /// </summary>
        public static readonly string KpiSizeString = "width:{0}:height:{1}";

        /// <summary>
        /// KpiSize stays null until SetSize is called.
        /// </summary>
        public KpiImageRequest()
        {
            KpiImageType = Svg;
        }

        /// <summary>
        /// Chains to this() first so that KpiImageType is SVG before the size is set.
        /// </summary>
        public KpiImageRequest(int width, int height) : this()
        {
            SetSize(width, height);
        }

        [JsonProperty(PropertyName = "kpiImageType")]
        public string KpiImageType { get; set; }

        [JsonProperty(PropertyName = "kpiSize")]
        public string KpiSize { get; set; }

        /// <summary>
        /// Sets the size metadata using a width value and a height value
        /// </summary>
        /// <param name="width">The width of the KPI card</param>
        /// <param name="height">The height of the KPI card</param>
        public void SetSize(int width, int height)
        {
            // Negative or zero values are formatted unchanged, for example "width:0:height:-5".
            KpiSize = string.Format(KpiSizeString, width, height);
        }
    }
}
