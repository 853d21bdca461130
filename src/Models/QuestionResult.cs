/*
 * Records how one question was answered: the chosen and correct answers, the explanation, and
 * whether the choice was right.
 */
namespace ClientCBTMobile.Models
{
    public class QuestionResult
    {
        public int QuestionId { get; set; }

        public string QuestionText { get; set; }

        public string SelectedAnswer { get; set; }

        public string CorrectAnswer { get; set; }

        public string Explanation { get; set; }
        public bool IsCorrect { get; set; }
    }
}
