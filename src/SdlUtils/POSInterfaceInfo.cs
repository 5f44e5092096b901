using Infrastructure.Common.Models;

namespace SdlUtils
{
    /// <summary>
    /// The venue's interface information.
    /// </summary>
    public static partial class POSInterfaceInfo
    {
        /// <summary>
        /// Loads it. The receiver of posted batches (its only caller) reads none of it, so the
        /// model carries no values.
        /// </summary>
        public static POSInteraceInfoModel LoadAll()
        {
            return new POSInteraceInfoModel();
        }
    }
}
