namespace SylaTra.Properties
{
    /// <summary>
    /// Strongly typed access to Properties/Resources.resx (built as "SylaTra.Properties.Resources").
    /// </summary>
    internal static class Resources
    {
        private static global::System.Resources.ResourceManager _resourceManager;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (_resourceManager == null)
                {
                    _resourceManager = new global::System.Resources.ResourceManager("SylaTra.Properties.Resources", typeof(Resources).Assembly);
                }
                return _resourceManager;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static global::System.Drawing.Bitmap melletra
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("melletra", Culture); }
        }
    }
}
