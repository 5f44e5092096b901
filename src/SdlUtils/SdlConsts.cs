namespace SdlUtils
{
    /// <summary>
    /// Constants of the maker's applications.
    /// </summary>
    public static class SdlConsts
    {
        /// <summary>
        /// IDs of the modules a licence may allow, as Devices.MayExecuteApp takes them.
        /// </summary>
        public static class ExecutableConsts
        {
            public const int Accomodation = 1;
            public const int Conference = 2;
        }
    }
}
