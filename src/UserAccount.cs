/*
 * Holds a user's identity and profile; the login page treats an id above zero as a successful
 * sign-in.
 */
namespace calronor
{
    public class UserAccount
    {
        public int UserAccountId { get; set; }
        public string UserName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string ImageURL { get; set; }
        public int? SectorID { get; set; }
        public int? DepartmentID { get; set; }
    }
}
