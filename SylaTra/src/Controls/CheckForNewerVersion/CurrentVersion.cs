using System;

namespace Melletra.DotNetCore.CheckForNewerVersion.Domain
{
    /// <summary>
    /// The version the update feed offers.
    /// </summary>
    public class CurrentVersion
    {
        public Version Version { get; set; }
    }
}
