/*
 * Pairs an exam's numeric id with its display name.
 */
namespace ClientCBTMobile.Models
{
    public class Exam
    {
        public int ExamId { get; set; }
        public string ExamName { get; set; }
    }
}
