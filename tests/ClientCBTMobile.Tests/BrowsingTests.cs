/*
 * The profile and the way from the dashboard through subjects and sets, in demo mode, driven
 * through the console host.
 */
using Xunit;

namespace ClientCBTMobile.Tests;

/// <summary>
/// Each test starts a fresh UserSession, so it gets a new app data folder and seed copy. Steps
/// splits the output per input line: index 0 is the start screen and index n is what the n-th
/// command printed.
/// </summary>
public class BrowsingTests
{
    [Fact]
    public void ProfileNeedsANameThenSavesItAndOpensTheDashboard()
    {
        var user = new UserSession();

        // Continue is tapped once before any name is typed, so step 2 shows the empty-name
        // message. Only step 4, after typing, reaches the dashboard.
        var steps = UserSession.Steps(user.Run("menu Profile", "tap Continue", "type NameEntry Ada Obi", "tap Continue"));

        Assert.Contains("Label StatusLabel: Full Name cannot be empty.", steps[2]);
        Assert.StartsWith("== JalviVikCBT (DEMO) ==", steps[4]);
        // The name is checked in three places: the user row with id 1, preferences.json under the
        // app data folder, and the Setup page after a second Run restarts the host on the same
        // folder.
        Assert.Equal("Ada Obi", user.Query("SELECT FullName FROM qzUsers WHERE UserId = 1"));
        Assert.Contains("\"FullName\":\"Ada Obi\"", File.ReadAllText(Path.Combine(user.AppData, "preferences.json")));
        Assert.Contains("== Setup ==\nLabel WelcomeLabel: Welcome! Ada Obi\nEntry NameEntry: \"Ada Obi\"", user.Run("go SetupPage"));
    }

    [Fact]
    public void DashboardListsTheExamsAndOpensTheirSubjects()
    {
        var steps = UserSession.Steps(new UserSession().Run("menu Exams", "tap SSCE"));

        // The dashboard lists exactly two exams, numbered from 1, UTME before SSCE, with the
        // heading colour printed in brackets.
        Assert.Equal("== JalviVikCBT (DEMO) ==\nLabel: Available Exams [#FF00A5E0]\n#1\n  Button: UTME\n#2\n  Button: SSCE", steps[1]);
        Assert.StartsWith("== SSCE Subjects (DEMO) ==", steps[2]);
    }

    [Fact]
    public void SubjectsAreSortedLockedAboveIdTwoAndLeadBackOrToTheSets()
    {
        // Both "tap ← Back" (step 4) and the plain "back" (step 6) return to the dashboard, as the
        // title list below checks.
        var steps = UserSession.Steps(new UserSession().Run(
            "menu Exams", "tap UTME", "tap Physics", "tap ← Back", "tap UTME", "back", "tap UTME", "tap Mathematics"));

        // Subjects come in name order, not id order. Chemistry and Physics are drawn at opacity
        // 0.4; InProcessTests reads their ids as 4 and 3.
        Assert.EndsWith("#1\n  Button: Chemistry (opacity 0.4)\n#2\n  Button: English Language\n#3\n  Button: Mathematics\n"
            + "#4\n  Button: Physics (opacity 0.4)", steps[2]);
        // Tapping a locked subject only prints the alert and leaves the subjects list on screen,
        // as step 3's title shows.
        Assert.StartsWith("ALERT Restricted: This subject is locked in demo mode. [OK]\n", steps[3]);
        // Takes each step's first "== title ==" line and cuts three characters from each end,
        // giving the page title reached by every command.
        Assert.Equal(
            ["JalviVikCBT (DEMO)", "UTME Subjects (DEMO)", "UTME Subjects (DEMO)", "JalviVikCBT (DEMO)", "UTME Subjects (DEMO)",
                "JalviVikCBT (DEMO)", "UTME Subjects (DEMO)", "Mathematics Exams (DEMO)"],
            steps.Skip(1).Select(s => s.Split('\n').First(l => l.StartsWith("== "))[3..^3]));
    }

    [Fact]
    public void SetsAreInIdOrderLockedAboveIdTwoAndLeadBackOrToTheQuiz()
    {
        var steps = UserSession.Steps(new UserSession().Run(
            "menu Exams", "tap UTME", "tap Mathematics", "tap Set 3", "tap ← Dashboard", "tap UTME", "tap Mathematics", "tap Set 2"));

        // Step 3 is the Mathematics sets page, listed by id with Set 3 dimmed.
        Assert.EndsWith("#1\n  Button: Set 1\n#2\n  Button: Set 2\n#3\n  Button: Set 3 (opacity 0.4)", steps[3]);
        // After the locked-set alert the sets page stays, and its "← Dashboard" button then leads
        // straight to the dashboard at step 5.
        Assert.StartsWith("ALERT Restricted: This set is locked in demo mode. [OK]\n== Mathematics Exams (DEMO) ==", steps[4]);
        Assert.StartsWith("== JalviVikCBT (DEMO) ==", steps[5]);
        // Set 2 opens the quiz with a question count of 2, where Set 1 has 5.
        Assert.StartsWith("== UTME – Mathematics – Set 2 ==\nButton: ← DashBoard\nLabel lblQuestionNo: Question 1 of 2", steps[8]);
    }
}
