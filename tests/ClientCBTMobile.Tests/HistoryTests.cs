/*
 * The scores history: listing, ticking and deleting, driven through the console host.
 */
using Xunit;

namespace ClientCBTMobile.Tests;

public class HistoryTests
{
    [Fact]
    public void HistoryListsNewestFirstAndDeletesTickedScoresAfterConfirming()
    {
        var user = new UserSession();
        user.Run(UserSession.SaveProfile);
        // The first run answers question 1 correctly and saves a score of 20. The second Run, a
        // new host on the same folder, submits with nothing answered and saves 0, so newest-first
        // puts 0 above 20.
        user.Run([.. UserSession.OpenMathsQuiz, "tap B. 12", "tap Submit", "yes"]);

        // Steps 1–6 open and submit the quiz and step 7 is the history page. Delete with nothing
        // ticked (8) only alerts, "no" (11) keeps both rows, and "yes" (13) removes the ticked top
        // row.
        var steps = UserSession.Steps(user.Run(
            [.. UserSession.OpenMathsQuiz, "tap Submit", "yes", "menu Scores History", "tap Delete Selected",
                "check 1", "tap Delete Selected", "no", "tap Delete Selected", "yes", "check 1", "tap Delete Selected", "yes"]));

        Assert.Matches("^== Score History ==\n#1\n  \\[ \\]\n  Label: UTME\n  Label: Mathematics - Set 1 \\[Gray\\]\n  Label: Score:\n  Label: 0\n"
            + "  Label: \\d{4}-\\d\\d-\\d\\d \\d\\d:\\d\\d:\\d\\d\n#2\n  \\[ \\]\n  Label: UTME\n  Label: Mathematics - Set 1 \\[Gray\\]\n  Label: Score:\n  Label: 20\n", steps[7]);
        Assert.StartsWith("ALERT Delete: No items selected. [OK]\n", steps[8]);
        Assert.StartsWith("== Score History ==\n#1\n  [x]", steps[9]);
        Assert.StartsWith("ALERT Confirm: Delete 1 selected item(s)? [Yes/No]\n", steps[10]);
        Assert.Contains("#2", steps[11]);
        Assert.StartsWith("ALERT Delete: Selected items deleted. [OK]\n== Score History ==\n#1\n  [ ]\n  Label: UTME", steps[13]);
        Assert.DoesNotContain("#2", steps[13]);
        // Once the last row is deleted, the page holds only its Delete button and the scores table
        // has no rows.
        Assert.Equal("ALERT Delete: Selected items deleted. [OK]\n== Score History ==\nButton: Delete Selected [Red]", steps[16]);
        Assert.Equal(0L, user.Query("SELECT COUNT(*) FROM qzUserScores"));
    }
}
