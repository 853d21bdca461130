/*
 * The start of the app and its flyout menu, driven through the console host.
 */
using Xunit;

namespace ClientCBTMobile.Tests;

public class StartAndMenuTests
{
    [Fact]
    public void FreshStartShowsLicensePageAndCopiesSeedDatabase()
    {
        var user = new UserSession();

        // A fresh folder opens on the License page. The menu shows all four pages as visible, plus
        // two plain items.
        string output = user.Run("show", "menu", "quit");

        Assert.StartsWith("== License Activation ==", output);
        Assert.Contains("Entry LicenseEntry: \"\" (XXXX-XXXX-XXXX-XXXX)", output);
        Assert.Contains("MENU License: visible\nMENU Profile: visible\nMENU Exams: visible\nMENU Scores History: visible\n"
            + "MENU Website (menu item)\nMENU Exit (menu item)", output);
        // The seed database was copied into the app data folder, with its two exams.
        Assert.Equal(2L, user.Query("SELECT COUNT(*) FROM qzExams"));
    }

    [Fact]
    public void MenuHidesProfileOnceNamedOpensWebsiteAndExits()
    {
        var user = new UserSession();
        // Saving a name in an earlier run hides the Profile menu item in this one.
        user.Run(UserSession.SaveProfile);

        // "show" after Exit prints nothing, so the output ends with QUIT.
        string output = user.Run("menu", "menu Website", "menu Exit", "show");

        Assert.Contains("MENU License: visible\nMENU Profile: hidden", output);
        Assert.Contains("BROWSER https://www.jalvivik.com/", output);
        Assert.EndsWith("QUIT\n", output);
    }

    [Fact]
    public void LeavingARunningQuizAsksFirst()
    {
        var user = new UserSession();

        // Exit, back and the DashBoard button each ask during a quiz, and "no" stays on the quiz.
        // The final "yes" quits, so the prompt appears four times.
        string output = user.Run([.. UserSession.OpenMathsQuiz, "menu Exit", "no", "back", "no", "tap ← DashBoard", "no", "menu Exit", "yes"]);

        var asked = "ALERT Exit Quiz: A quiz is in progress and your answers will be lost. Leave anyway? [Yes/No]";
        Assert.Equal(4, output.Split(asked).Length - 1);
        // Between the first and last prompt, the dashboard never appears and the app never quits.
        string whileAsked = output[output.IndexOf(asked)..output.LastIndexOf(asked)];
        Assert.DoesNotContain("== JalviVikCBT (DEMO) ==", whileAsked);
        Assert.DoesNotContain("QUIT", whileAsked);
        Assert.EndsWith("QUIT\n", output);
    }
}
