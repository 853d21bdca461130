/*
 * Subject id and name plus a lock flag; a locked subject shows an alert instead of opening.
 */
namespace ClientCBTMobile.Models
{
    public class SubjectModel
    {
        public int SubjectId { get; set; }
        public string Subject { get; set; }
        public bool IsLocked {get;set;}
    }
}
