namespace SdlUtils
{
    /// <summary>
    /// IDs of the POS rights.
    /// </summary>
    public static partial class SdhSecurity
    {
        /// <summary>May close another user's tab.</summary>
        public const int CloseOtherTab = 1001;

        /// <summary>May charge to an employee (staff) account.</summary>
        public const int EmployeeAccount = 1002;
    }
}
