/*
 * One question tied to an exam, a set and a subject by id, with its option texts, correct answer
 * and explanation.
 */
namespace ClientCBTMobile.Models
{
    public class Question
    {
        public int QuestionId { get; set; }

        public int ExamId { get; set; }
        public int SetId { get; set; }
        public int SubjectId {  get; set; }

        public string QuestionText { get; set; }

        public string[] Options { get; set; }

        public string CorrectAnswer { get; set; }

        public string Explanation { get; set; }
    }
}
