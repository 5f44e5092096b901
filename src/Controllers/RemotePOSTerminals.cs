/*
 * Loads every POS terminal row from SdhPosTerminals into a static array that all
 * RemotePOSTerminals instances share, converting each row into an SdlPosTerminal value. The
 * constructor calls LoadAll only while the shared array is null, so later instances reuse the
 * earlier load; calling LoadAll directly rebuilds the cache for every instance. During the load,
 * the comma-separated sales department and product type strings of each row are parsed into
 * integer lists.
 */
using System.Collections.Generic;
using SdlUtils;
using Infrastructure.Common.Structs;

namespace StandalonePOS.Controllers
{
    /// <summary>
    /// Instance members are thin views over static state: Count and PosTerminals read the same
    /// cache from every instance, and a reload through any instance replaces it for all of them.
    /// </summary>
    public class RemotePOSTerminals
    {
        /// <summary>
        /// Shared terminal cache. It stays null after a load that returned no rows, so the next
        /// instance constructed queries the source again.
        /// </summary>
        private static SdlPosTerminal[] mPosTerminals;

        private static int mCount;

        /// <summary>
        /// The number of terminals in the shared cache, set by LoadAll alongside it.
        /// </summary>
        public int Count => mCount;

        /// <summary>
        /// Returns the shared array itself, so changes a caller makes to its elements are seen
        /// through every instance.
        /// </summary>
        public SdlPosTerminal[] PosTerminals => mPosTerminals;

        public RemotePOSTerminals()
        {
            if (mPosTerminals == null)
            {
                LoadAll();
            }
        }

        /// <summary>
        /// Mutable value type. LoadAll updates elements in place through the array index; copying
        /// an element into a local and changing the local would leave the cache unchanged.
        /// </summary>
        public struct SdlPosTerminal
        {
            private int mPosTerminalID;

            private int mVenueID;

            private string mTermName;

            private string mTermNo;

            private int mRevGroup;

            private List<int> mSalesDepartments;

            private List<int> mProductTypes;

            private bool mIsActive;

            private string mPrinter;

            public int PosTerminalID
            {
                get
                {
                    return mPosTerminalID;
                }
                set
                {
                    mPosTerminalID = value;
                }
            }

            public int VenueID
            {
                get
                {
                    return mVenueID;
                }
                set
                {
                    mVenueID = value;
                }
            }

            public string TermName
            {
                get
                {
                    // Trim runs on read, not on write, so the stored value keeps any padding and
                    // must be non-null before it is read; Initialise sets it to an empty string.
                    return mTermName.Trim();
                }
                set
                {
                    mTermName = value;
                }
            }

            public string TermNo
            {
                get
                {
                    return mTermNo.Trim();
                }
                set
                {
                    mTermNo = value;
                }
            }

            public int RevGroup
            {
                get
                {
                    return mRevGroup;
                }
                set
                {
                    mRevGroup = value;
                }
            }

            public List<int> ProductTypes
            {
                get
                {
                    return mProductTypes;
                }
                set
                {
                    mProductTypes = value;
                }
            }

            public List<int> SalesDepartments
            {
                get
                {
                    return mSalesDepartments;
                }
                set
                {
                    mSalesDepartments = value;
                }
            }

            public bool IsActive
            {
                get
                {
                    return mIsActive;
                }
                set
                {
                    mIsActive = value;
                }
            }

            public string Printer
            {
                get
                {
                    return mPrinter;
                }
                set
                {
                    mPrinter = value;
                }
            }

            /// <summary>
            /// Puts a terminal into a default state: both IDs -1, revenue group 1, active, empty
            /// strings and an empty sales department list.
            /// </summary>
            public void Initialise()
            {
                mPosTerminalID = -1;
                mVenueID = -1;
                mTermName = "";
                mTermNo = "";
                mRevGroup = 1;
                mSalesDepartments = new List<int>();
                mIsActive = true;
                mPrinter = "";
            }
        }

        /// <summary>
        /// Replaces the shared cache with a fresh read and always returns true. Count is set before
        /// the array is filled; with zero rows the array stays null and Count is 0.
        /// </summary>
        public bool LoadAll()
        {
            List<POSTerminalsData> lTerminalsData = SdhPosTerminals.GetPOSTerminalsData();
            int lIndex = 0;
            int lCount = 0;
            // The previous cache is dropped first, so it ends up null when the source has no rows.
            mPosTerminals = null;
            if (lTerminalsData.Count > 0)
            {
                lCount = lTerminalsData.Count;
            }
            mCount = lCount;
            if (lCount > 0)
            {
                mPosTerminals = new SdlPosTerminal[lCount];
                foreach (POSTerminalsData item in lTerminalsData)
                {
                    // Keeps the index inside the array, which is sized from the row count.
                    if (lIndex >= lCount)
                    {
                        break;
                    }
                    mPosTerminals[lIndex].PosTerminalID = item.PosTerminalID;
                    mPosTerminals[lIndex].VenueID = item.VenueID;
                    mPosTerminals[lIndex].TermName = item.TerminalName;
                    mPosTerminals[lIndex].TermNo = item.TerminalNo;
                    mPosTerminals[lIndex].RevGroup = item.RevGroup;
                    // Example: "3,,7" splits into "3", "" and "7"; the empty piece is skipped,
                    // giving [3, 7], and an empty string gives an empty list. A piece that is not
                    // an integer makes Convert.ToInt32 throw out of LoadAll.
                    string[] lIDs = item.SalesDepartments.Split(',');
                    mPosTerminals[lIndex].SalesDepartments = new List<int>();
                    foreach (string lSalesDepartmentID in lIDs)
                    {
                        if (!string.IsNullOrEmpty(lSalesDepartmentID))
                        {
                            mPosTerminals[lIndex].SalesDepartments.Add(System.Convert.ToInt32(lSalesDepartmentID));
                        }
                    }
                    if (mPosTerminals[lIndex].SalesDepartments == null)
                    {
                        mPosTerminals[lIndex].SalesDepartments = new List<int>();
                    }
                    mPosTerminals[lIndex].IsActive = item.IsActive;
                    // Parsed the same way as sales departments.
                    lIDs = item.ProductTypes.Split(',');
                    mPosTerminals[lIndex].ProductTypes = new List<int>();
                    foreach (string lProductTypeID in lIDs)
                    {
                        if (!string.IsNullOrEmpty(lProductTypeID))
                        {
                            mPosTerminals[lIndex].ProductTypes.Add(System.Convert.ToInt32(lProductTypeID));
                        }
                    }
                    if (mPosTerminals[lIndex].ProductTypes == null)
                    {
                        mPosTerminals[lIndex].ProductTypes = new List<int>();
                    }
                    lIndex++;
                }
            }
            return true;
        }
    }
}
