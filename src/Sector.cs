/*
 * Holds a sector's numeric id and its English and Arabic names.
 */
namespace calronor
{
    public class Sector
    {
        public int SectorID;
        public string NameEn;
        public string NameAr;
    }
}
