/*
 * Lists exams from QuizService as buttons and, on a tap, navigates to the subjects route with that
 * exam's id and name. Construction starts the load without awaiting it and clears the quiz-running
 * flag, while each appearance hides the back button and marks unlicensed copies as demo.
 */
using ClientCBTMobile.Models;
using ClientCBTMobile.Services;
using System.Collections.ObjectModel;

namespace ClientCBTMobile.Pages;

[QueryProperty(nameof(ExamId), nameof(ExamId))]
[QueryProperty(nameof(ExamName), nameof(ExamName))]
public partial class DashboardPage : ContentPage
{
    public int ExamId { get; set; }
    public ObservableCollection<Exam> Exams { get; set; } = new();
    public string ExamName { get; set; } = "";

    public DashboardPage()
    {
        InitializeComponent();
        LoadExams();
        BindingContext = this;
        NavigationGuard.IsQuizRunning = false;
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (!LicenseService.IsLicensed)
        {
            Title = $"JalviVikCBT (DEMO)";
        }
        Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });
    }
    async void LoadExams()
    {
        var exams = await QuizService.GetExamsAsync();

        // Clearing and re-adding keeps the collection instance the CollectionView is bound to, so
        // each Add raises a change notification.
        Exams.Clear();
        foreach (var e in exams)
        {
            Exams.Add(e);
        }
    }

    private async void ExamClicked(object sender, EventArgs e)
    {
        // The item template gives each button its Exam as BindingContext; any other sender is
        // ignored.
        if (sender is Button btn && btn.BindingContext is Exam exam)
        {
            await Shell.Current.GoToAsync("subjects",
                new Dictionary<string, object>
                {
                    ["ExamId"] = exam.ExamId,
                    ["ExamName"] = exam.ExamName
                });
        }
    }
}
