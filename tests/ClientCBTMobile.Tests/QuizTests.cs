/*
 * Taking a quiz and reading its results, driven through the console host.
 */
using Xunit;

namespace ClientCBTMobile.Tests;

public class QuizTests
{
    [Fact]
    public void QuizShowsFiveDemoQuestionsRecordsAnswersCountsDownAndSavesTheScore()
    {
        var user = new UserSession();
        user.Run(UserSession.SaveProfile);

        // Steps 1–4 open the quiz and step 5 waits two seconds. Steps 6–10 answer, move and jump;
        // step 11 asks for confirmation and step 12 shows the results.
        var steps = UserSession.Steps(user.Run(
            [.. UserSession.OpenMathsQuiz, "wait 2", "tap B. 12", "tap Next", "tap A. 3", "tap 5", "tap Previous", "tap Submit", "yes"]));

        Assert.Contains("Label lblQuestionNo: Question 1 of 5 [Black]", steps[4]);
        // After the two-second wait, the five-minute countdown reads 04:56 to 04:58, still green.
        Assert.Matches("Label lblTimer: 04:5[6-8] \\[Green\\]", steps[5]);
        // The chosen answer is LightBlue and the other choices LightGray.
        Assert.Contains("Button: A. 10 [LightGray]\nButton: B. 12 [LightBlue]\nButton: C. 13 [LightGray]", steps[6]);
        Assert.Contains("Label lblQuestion: Solve for x: 2x - 4 = 10. [Black]", steps[7]);
        // In the navigator, answered questions 1 and 2 are LightBlue, unanswered 3 and 4 Yellow,
        // and the current question 5 DarkBlue.
        Assert.Contains("Button: 1 [LightBlue]\nButton: 2 [LightBlue]\nButton: 3 [Yellow]\nButton: 4 [Yellow]\nButton: 5 [DarkBlue]", steps[9]);
        // Previous from question 5 goes to question 4.
        Assert.Contains("Label lblQuestionNo: Question 4 of 5 [Black]", steps[10]);
        Assert.Contains("ALERT Confirmation: Are you sure you want to submit this test? [Yes/No]", steps[11]);
        // One correct of five is 20%; the seconds after "0m " vary, so they are not checked.
        Assert.Contains("Label lblSummary: Total: 5 | Correct: 1 | Wrong: 4 | Score: 20% | Time: 0m ", steps[12]);
        // The score row is keyed by user, exam, set and subject, all 1 here.
        Assert.Equal(20L, user.Query("SELECT Score FROM qzUserScores WHERE UserId = 1 AND ExamId = 1 AND SetId = 1 AND SubjectId = 1"));
    }

    [Fact]
    public void QuizWithoutQuestionsAlertsAndReturnsToTheSets()
    {
        // English Language Set 2 has no questions. The alert at step 4 leaves the user on its sets
        // page, and Exit then prints only QUIT.
        var steps = UserSession.Steps(new UserSession().Run("menu Exams", "tap UTME", "tap English Language", "tap Set 2", "menu Exit"));

        Assert.StartsWith("ALERT No Questions: No questions found for the selected exam/set/subject. [OK]\n"
            + "== English Language Exams (DEMO) ==", steps[4]);
        Assert.Equal("QUIT\n", steps[5]);
    }

    [Fact]
    public void SubmittingWithoutAProfileAlertsAndStillShowsResults()
    {
        var user = new UserSession();

        var steps = UserSession.Steps(user.Run([.. UserSession.OpenMathsQuiz, "tap Submit", "yes"]));

        // Without a saved name, submitting shows the alert and still opens the results, but no
        // score row is written.
        Assert.StartsWith("ALERT Unregistered: Go to 'Profile' menu and enter your full name. [OK]\n== Exam Results ==", steps[6]);
        Assert.Equal(0L, user.Query("SELECT COUNT(*) FROM qzUserScores"));
    }

    [Fact]
    public void ResultsSummariseAndFilterTheWrongAnswers()
    {
        var user = new UserSession();
        user.Run(UserSession.SaveProfile);

        // B. 12 and C. 7 are both correct, so 2 of 5 is 40%. Steps 10 and 11 toggle the filter on
        // and off, and step 12 returns to the dashboard.
        var steps = UserSession.Steps(user.Run(
            [.. UserSession.OpenMathsQuiz, "tap B. 12", "tap Next", "tap C. 7", "tap Submit", "yes",
                "toggle switchIncorrectOnly", "toggle switchIncorrectOnly", "tap ← DashBoard"]));

        Assert.Contains("Label lblSummary: Total: 5 | Correct: 2 | Wrong: 3 | Score: 40% | Time: 0m ", steps[9]);
        // With the filter on, only the three wrong questions remain, renumbered from 1; no correct
        // (green) answer and no fourth item appear.
        Assert.Contains("Switch switchIncorrectOnly: on\n#1\n  Label: What is the value of 3 squared plus 4 squared?", steps[10]);
        Assert.DoesNotContain("#4", steps[10]);
        Assert.DoesNotContain("[Green]", steps[10]);
        // Turning the filter off restores all five, starting again with question 1's green answer.
        Assert.Contains("Switch switchIncorrectOnly: off\n#1\n  Label: What is 7 + 5?\n  Label: Your Answer: B [Green]", steps[11]);
        Assert.Contains("#5", steps[11]);
        Assert.StartsWith("== JalviVikCBT (DEMO) ==", steps[12]);
    }
}
