namespace Melletra.DotNetCore.UI.Controls.Connections.Properties
{
    /// <summary>
    /// Resource class for Resources.resx (the spinner image "snake").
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
                    resourceMan = new global::System.Resources.ResourceManager("Melletra.DotNetCore.UI.Controls.Connections.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap snake
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("snake"); }
        }
    }
}
