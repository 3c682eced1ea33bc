/*
 * Holds a department's string id and its English and Arabic names.
 */
namespace calronor
{
    public class Department
    {
        public string DepartmentID;
        public string NameEn;
        public string NameAr;
    }
}
