/*
 * Saving a quiz's results as a PDF from the Results page, driven through the console host, and
 * read back with PdfPig.
 */
using UglyToad.PdfPig;
using Xunit;

namespace ClientCBTMobile.Tests;

public class PdfTests
{
    [Fact]
    public void SaveAsPdfWritesTheResultSheetToDownloadsAndSharesIt()
    {
        var user = new UserSession();
        // The profile is saved first so the sheet carries a candidate name.
        user.Run(UserSession.SaveProfile);

        // B to question 1 is correct and A to question 2 is wrong; the rest stay blank, giving 1
        // of 5 and 20%.
        string output = user.Run([.. UserSession.OpenMathsQuiz, "tap B. 12", "tap Next", "tap A. 3", "tap Submit", "yes", "tap Save as PDF"]);

        // The name parts are joined by underscores and "Set 1" keeps its space. The file lands in
        // Downloads under the app data folder, which is also HOME.
        string file = Path.Combine(user.AppData, "Downloads", "UTME_Mathematics_Set 1_Result.pdf");
        Assert.Contains($"TOAST ✅ Result saved (UTME_Mathematics_Set 1_Result.pdf)\nSHARE Share Result PDF: {file}\n", output);
        using var pdf = PdfDocument.Open(file);
        // Five questions with their answers and explanations fill two pages.
        Assert.Equal(2, pdf.NumberOfPages);
        string text = string.Join("\n", pdf.GetPages().Select(p => p.Text));
        // Text from both pages is joined. Only "0m " is checked for the time, since the seconds
        // vary from run to run.
        foreach (string expected in new[]
        {
            "JalviVikCBT EXAM RESULT", "Candidate Name: Ada Obi", "Exam: UTME", "Subject: Mathematics", "Set: Set 1",
            "Total Questions:5", "Correct:1", "Wrong:4", "Score:20%", "Time Spent:0m ",
            "1. What is 7 + 5?", "Your Answer: B", "2. Solve for x: 2x - 4 = 10.", "Your Answer: A", "Correct Answer: C",
            "5. How many degrees are there in the interior angles of a triangle altogether?", "Correct Answer: B",
            "Explanation: The three interior angles"
        })
            Assert.Contains(expected, text);
    }
}
