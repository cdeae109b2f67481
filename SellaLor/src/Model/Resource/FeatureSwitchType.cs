namespace SellaLor.Model.Resource
{
    /// <summary>
    /// Feature switch resource withe Standard and Premium levels.
    /// </summary>
    public enum FeatureSwitchType
    {
        /// <summary>
        /// STANDARD = 0 is the default when no level is set.
        /// </summary>
        STANDARD = 0,
        PREMIUM
    }
}
