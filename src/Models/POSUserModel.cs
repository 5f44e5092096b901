/*
 * User details for the POS: names, login name and password, super-user and float-control flags,
 * the float amount, and the app types the user is authorised for.
 */
using Infrastructure.Common.Enums;
using SBase = LordaliaLibrary.Base;
using System.Linq.Expressions;

namespace StandalonePOS.Models
{
    public class POSUserModel
    {
        public int UserID { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string LoginName { get; set; }
        public string Password { get; set; }
        public bool IsSuperUser { get; set; }
        public bool FloatControl { get; set; }
        public decimal FloatAmount { get; set; }
        public ShAppTypes AuthApps { get; set; }
    }
}
