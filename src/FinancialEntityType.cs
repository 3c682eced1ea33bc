/*
 * Holds a financial entity type's numeric id with Arabic and English names.
 */
namespace calronor
{
    public class FinancialEntityType
    {
        public int FinancialEntityTypeID { get; set; }
        public string NameAr { get; set; }
        public string NameEn { get; set; }
    }
}
