namespace Melletra.DotNetCore.Rendering.Utility.Properties
{
    /// <summary>
    /// Resource class for Resources.resx (the images "watermark" and "FilterIcon").
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Melletra.DotNetCore.Rendering.Utility.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
