namespace Infrastructure.Common.Enums
{
    /// <summary>
    /// The maker's application IDs, as Devices.MayExecuteApp takes them.
    /// </summary>
    public static class AppID
    {
        public const int ApplicationName_AccountPOS = 101;
        public const int ApplicationName_Conferences = 102;
    }
}
