/*
 * Names an exam set by id and text, and marks whether it is locked.
 */
namespace ClientCBTMobile.Models
{
    public class ExamSetModel
    {
        public int SetId {get;set;}
        public string ExamSet {get;set;}
        public bool IsLocked {get;set;}
    }
}
