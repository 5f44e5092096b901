namespace SdlUtils
{
    /// <summary>
    /// IDs of the POS rights.
    /// </summary>
    public static partial class SdhSecurity
    {
        /// <summary>May close another user's tab.</summary>
        public const int CloseOtherTab = 1001;
    }
}
