/*
 * Checks that need the running app's own classes: the app is started once in this process, as
 * the console host starts it, and its output is read from the console.
 */
using System.Reflection;
using ClientCBTMobile.ConsoleHost;
using ClientCBTMobile.Models;
using ClientCBTMobile.Pages;
using ClientCBTMobile.Services;
using Microsoft.Maui.Controls;
using UglyToad.PdfPig;
using Xunit;

namespace ClientCBTMobile.Tests;

/// <summary>
/// An xUnit class fixture: one host serves every test in InProcessTests, so navigation and saved
/// data carry over between those tests.
/// </summary>
public sealed class RunningApp
{
    /// <summary>
    /// Console output collects here. Do and Type clear it first, so each returns only what its own
    /// call printed.
    /// </summary>
    private readonly StringWriter _output = new();

    public AppHost Host { get; } = new();
    public string AppData { get; } = Directory.CreateTempSubdirectory("cbt-").FullName;

    public RunningApp()
    {
        // Set before Host.Start so the app's data folder and home both point at the temp folder,
        // which puts saved PDFs under AppData/Downloads.
        Environment.SetEnvironmentVariable("CBT_APPDATA", AppData);
        Environment.SetEnvironmentVariable("HOME", AppData);
        // TextWriter.Synchronized serialises writes from any thread onto the one buffer.
        Console.SetOut(TextWriter.Synchronized(_output));
        Host.Start();
    }

    /// <summary>
    /// Runs the call on the UI thread, lets the app settle and returns what it printed meanwhile.
    /// </summary>
    public string Do(Func<Task> call)
    {
        _output.GetStringBuilder().Clear();
        // Blocks the test thread until the task run on the host's loop finishes; Settle then lets
        // pending work print before the buffer is read.
        Host.Loop.Invoke(call).GetAwaiter().GetResult();
        Host.Settle();
        return _output.ToString();
    }

    /// <summary>
    /// Types the lines into the host as a user would and returns what it printed.
    /// </summary>
    public string Type(params string[] lines)
    {
        _output.GetStringBuilder().Clear();
        // Each line goes through Host.Execute in order, using the same command language
        // UserSession types into a separate process.
        Array.ForEach(lines, Host.Execute);
        return _output.ToString();
    }
}

public class InProcessTests(RunningApp app) : IClassFixture<RunningApp>
{
    /// <summary>
    /// Nine answers with seven correct. Question 8's explanation is a single space, and the PDF
    /// check expects only eight "Explanation:" lines, so that one is left out.
    /// </summary>
    private static List<QuestionResult> SevenOfNine() => Enumerable.Range(1, 9).Select(i => new QuestionResult
    {
        QuestionId = i,
        QuestionText = $"Question {i}",
        SelectedAnswer = "A",
        CorrectAnswer = i <= 7 ? "A" : "B",
        Explanation = i == 8 ? " " : $"Because of {i}",
        IsCorrect = i <= 7
    }).ToList();

    [Fact]
    public async Task PublicServicesReadTheSeedAndTheSplashPageOpensByRoute()
    {
        // The services are called on the host's loop, not on the test thread.
        var subjects = await app.Host.Loop.Invoke(SubjectService.GetAllSubjectsAsync);
        var sets = await app.Host.Loop.Invoke(SetService.GetAllSetsAsync);

        Assert.Equal(["Chemistry", "English Language", "Mathematics", "Physics"], subjects.Select(s => s.Subject));
        // The ids are those of the seeded rows and do not follow the alphabetical order the list
        // comes back in.
        Assert.Equal([4, 2, 1, 3], subjects.Select(s => s.SubjectId));
        Assert.Equal([(1, "Set 1"), (2, "Set 2"), (3, "Set 3")], sets.Select(s => (s.SetId, s.ExamSet)));
        // Concat merges the subjects' and sets' IsLocked flags into one sequence, so a single
        // check covers both.
        Assert.DoesNotContain(true, subjects.Select(s => s.IsLocked).Concat(sets.Select(s => s.IsLocked)));
        Assert.Contains("Label: JalviVikCBT [White]", app.Type("go SplashPage"));
    }

    [Fact]
    public void ResultsRoundToAWholePercentAndThePdfToTwoDecimals()
    {
        // Worked numbers: 7 of 9 is 77.78%, shown on the page as 78%, and 125 seconds reads 2m 5s.
        string summary = app.Host.Loop.Invoke(() => new ResultsPage(SevenOfNine(), 125).FindByName<Label>("lblSummary").Text);
        // Do awaits the save on the loop. The file name is the exam, subject and set joined by
        // underscores, plus "_Result.pdf".
        app.Do(() => PdfService.SaveResultsAsync(SevenOfNine(), 125, "E", "S", "T"));

        Assert.Equal("Total: 9 | Correct: 7 | Wrong: 2 | Score: 78% | Time: 2m 5s", summary);
        using var pdf = PdfDocument.Open(Path.Combine(app.AppData, "Downloads", "E_S_T_Result.pdf"));
        string text = string.Join("\n", pdf.GetPages().Select(p => p.Text));
        // The PDF keeps the unrounded 77.78%; the text PdfPig extracts has no space between label
        // and value.
        Assert.Contains("Score:77.78%Time Spent:2m 5s", text);
        Assert.Contains("Explanation: Because of 9", text);
        Assert.Equal(8, text.Split("Explanation:").Length - 1);
    }

    [Fact]
    public void SavingNoResultsEndsInAnAlertAndWritesNoFile()
    {
        // An empty list makes the save fail: the only output is an error alert, and no file is
        // written.
        string output = app.Do(() => PdfService.SaveResultsAsync(new List<QuestionResult>(), 0, "None", "S", "T"));

        Assert.Equal("ALERT Error: Failed to save PDF: No results to export. [OK]\n", output);
        Assert.False(File.Exists(Path.Combine(app.AppData, "Downloads", "None_S_T_Result.pdf")));
    }

    [Fact]
    public void CountdownTurnsRedAtTheWarningAndSubmitsAtZero()
    {
        // Opens the five-question Set 1 quiz. No profile is saved in this fixture's folder, which
        // is why the unregistered alert appears below.
        app.Type("go //dashboard", "tap UTME", "tap Mathematics", "tap Set 1");
        var quiz = app.Host.Loop.Invoke(() => (QuizPage)Shell.Current.CurrentPage);
        // The countdown field is private, so it is set by reflection on the loop to jump ahead
        // without waiting minutes.
        var timeLeft = typeof(QuizPage).GetField("_timeLeftSeconds", BindingFlags.Instance | BindingFlags.NonPublic)!;

        app.Host.Loop.Invoke(() => timeLeft.SetValue(quiz, 61));
        // From 61 seconds, one tick within 1.2 s shows 01:00 or 00:59 depending on tick timing;
        // either way the label is already red.
        Assert.Matches("Label lblTimer: 0(1:00|0:59) \\[Red\\]", app.Type("wait 1.2"));
        app.Host.Loop.Invoke(() => timeLeft.SetValue(quiz, 1));
        // With one second left, the next tick reaches zero and submits by itself: the alert, then
        // results with all five wrong and 5m 0s spent.
        string output = app.Type("wait 1.2");

        Assert.Contains("ALERT Unregistered: Go to 'Profile' menu and enter your full name. [OK]\n== Exam Results ==", output);
        Assert.Contains("Total: 5 | Correct: 0 | Wrong: 5 | Score: 0% | Time: 5m 0s", output);

        // Time runs out while the user is asked to submit: the quiz is submitted once, not again on "yes".
        app.Type("go //dashboard", "tap UTME", "tap Mathematics", "tap Set 1", "tap Submit");
        quiz = app.Host.Loop.Invoke(() => (QuizPage)Shell.Current.CurrentPage);
        app.Host.Loop.Invoke(() => timeLeft.SetValue(quiz, 1));
        // Sleep rather than Type, so no command answers the open submit prompt while the timer
        // runs out.
        Thread.Sleep(1500);
        Assert.StartsWith("== Exam Results ==", app.Type("yes"));
    }

    [Fact]
    public void BackOnTheSetsAndResultsPagesGoesStraightToTheDashboard()
    {
        var landed = new List<string>();
        // Records every location Shell lands on; the handler stays attached for the rest of the
        // fixture.
        app.Host.Loop.Invoke(() => Shell.Current.Navigated += (_, e) => landed.Add(e.Current.Location.ToString()));
        // Two routes: the Mathematics sets page, and the results page after submitting Set 1.
        foreach (string[] way in new[] { ["tap Mathematics"], new[] { "tap Mathematics", "tap Set 1", "tap Submit", "yes" } })
        {
            app.Type(["go //dashboard", "tap UTME", .. way]);
            // Cleared once the page is reached, so only what "back" causes is recorded: exactly
            // one landing, on //dashboard.
            landed.Clear();
            app.Type("back");
            Assert.Equal(["//dashboard"], landed);
        }
    }
}
