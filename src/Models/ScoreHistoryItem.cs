/*
 * One past score row with exam, subject and set names, the date as text, and a selection flag.
 */
namespace ClientCBTMobile.Models
{
    public class ScoreHistoryItem
    {
        public int ScoreId { get; set; }

        public string ExamName { get; set; } = "";
        public string SubjectName { get; set; } = "";
        public string ExamSet { get; set; } = "";
        public int Score { get; set; }
        public string DateTaken { get; set; } = "";

        public bool IsSelected { get; set; }
        /// <summary>
        /// Example: subject "Physics" with set "Set 1" gives "Physics - Set 1".
        /// </summary>
        public string SubjectWithSet => $"{SubjectName} - {ExamSet}";
    }
}
