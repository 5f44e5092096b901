namespace StandalonePOS.Models
{
    /// <summary>
    /// The ESD fields hold the codes this expense type uses with the ESD device.
    /// </summary>
    public class POSExpenseTypeModel
    {
        public int ExpenseTypeID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsTaxable { get; set; }
        public bool ShowAsRefund { get; set; }
        public bool IsCredit { get; set; }
        public bool IsActive { get; set; }
        public int TaxID { get; set; }
        public string ESDGoodsCode { get; set; }
        public bool ESDIsService { get; set; }
        public string ESDCategoryCode { get; set; }
        public string ESDMeasureUnit { get; set; }
        public string ESDName { get; set; }
    }
}
