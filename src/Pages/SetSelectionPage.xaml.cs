/*
 * Receives the exam and subject through Shell query parameters, fills the set list from
 * QuizService each time the page appears, and opens the quiz route with those values plus the
 * tapped set's id and label. Each list button's BindingContext is its ExamSetModel, which
 * SetClicked reads to choose between an alert for a locked set and navigation. Both the Dashboard
 * button and the hardware back button go to the dashboard route.
 */
using ClientCBTMobile.Models;
using ClientCBTMobile.Services;
using Microsoft.Maui.ApplicationModel;

namespace ClientCBTMobile.Pages;

[QueryProperty(nameof(ExamId),      "ExamId")]
[QueryProperty(nameof(ExamName),    "ExamName")]
[QueryProperty(nameof(SubjectId),   "SubjectId")]
[QueryProperty(nameof(SubjectName), "SubjectName")]
public partial class SetSelectionPage : ContentPage
{
    public int ExamId { get; set; }
    public int SubjectId { get; set; }

    public string ExamName { get; set; } = "";
    public string SubjectName { get; set; } = "";

    public SetSelectionPage()
    {
        InitializeComponent();
        NavigationGuard.IsQuizRunning = false;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        Title = $"{SubjectName} Exams";
        // The load starts without being awaited, so the title lines below run before the sets
        // arrive.
        LoadSetsAsync();
        if (!LicenseService.IsLicensed)
            Title += " (DEMO)"; // demo mode indicator
    }

    private async Task LoadSetsAsync()
    {
        try
        {
            var sets = await QuizService.GetSetsAsync();
            SetCollection.ItemsSource = sets;
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", "Failed to load sets: " + ex.Message, "OK");
        }
    }

    private async void SetClicked(object sender, EventArgs e)
    {
        // Taps whose sender is not a button bound to an ExamSetModel are ignored.
        if (sender is Button btn && btn.BindingContext is ExamSetModel set)
        {
            if (set.IsLocked)
            {
                await DisplayAlert("Restricted", "This set is locked in demo mode.", "OK");
                return;
            }

            await Shell.Current.GoToAsync("quiz", new Dictionary<string, object>
            {
                ["ExamId"]      = ExamId,
                ["SubjectId"]   = SubjectId,
                ["SetId"]       = set.SetId,
                ["ExamName"]    = ExamName,
                ["ExamSet"]     = set.ExamSet,
                ["SubjectName"] = SubjectName    // <- also keep the name for next page
            });
        }
    }

    private async void Back_Clicked(object sender, EventArgs e)
        => await Shell.Current.GoToAsync("//dashboard", animate: true);

    protected override bool OnBackButtonPressed()
    {
        // Navigation is queued on the main thread, and the press is reported as handled, so the
        // default back handling does not pop the page as well.
        MainThread.InvokeOnMainThreadAsync(async () =>
            await Shell.Current.GoToAsync("//dashboard", animate: true));
        return true;
    }
}
