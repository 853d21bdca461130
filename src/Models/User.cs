/*
 * Pairs a user's numeric id with their full name.
 */
namespace ClientCBTMobile.Models
{
    public class User
    {
        public int UserId { get; set; }
        public string FullName { get; set; }
    }
}
