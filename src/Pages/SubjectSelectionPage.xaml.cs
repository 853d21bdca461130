/*
 * Lists the subjects for an exam whose id and name arrive as Shell query parameters, and sends a
 * tapped subject on to the "sets" route. On appearing it sets the title, starts loading subjects
 * from QuizService into the collection view, and adds a demo marker when unlicensed. Locked
 * subjects show an alert instead of navigating. The exam id and name are passed on with the chosen
 * subject. Both the on-screen Back button and the hardware back button go to the dashboard route.
 */
using ClientCBTMobile.Models;
using ClientCBTMobile.Services;

namespace ClientCBTMobile.Pages;
[QueryProperty(nameof(ExamId),"ExamId")]
[QueryProperty(nameof(ExamName),"ExamName")]
[QueryProperty(nameof(SubjectId),"SubjectId")]
[QueryProperty(nameof(SubjectName),"SubjectName")]
public partial class SubjectSelectionPage : ContentPage
{
    public int ExamId { get; set;}
    public int SubjectId {get;set;}
    public string ExamName {get;set;}="";
    public string SubjectName {get;set;}="";

    public SubjectSelectionPage()
    {
        InitializeComponent();
        // Runs each time this page is built, so the quiz flag is off while subjects are shown.
        NavigationGuard.IsQuizRunning = false;
    }

    protected override  void OnAppearing()
    {
        base.OnAppearing();

        Title = $"{ExamName} Subjects";
        
         // Not awaited, so the title and demo check finish before the subjects arrive.
         LoadSubjectsAsync();
       
       if(!LicenseService.IsLicensed)
       {
            Title = $"{ExamName} Subjects (DEMO)";
       }

    }

    async Task LoadSubjectsAsync()
    {
        try
        {
            var subjects= await QuizService.GetSubjectsAsync();
            SubjectCollection.ItemsSource = subjects;
        }
        catch (Exception ex)
        {
            await DisplayAlert("Error", "Failed to load subjects: " + ex.Message, "OK");
        }
    }

    async void SubjectClicked(object sender, EventArgs e)
    {
        if(sender is Button btn && btn.BindingContext is SubjectModel subject)
        {
            if(subject.IsLocked)
            {
                await DisplayAlert("Restricted",
                $"This subject is locked in demo mode.","OK");
                return;
            }

            await Shell.Current.GoToAsync("sets",new Dictionary<string,Object?>
            {
                { "ExamId",ExamId },
                { "ExamName",ExamName },
                { "SubjectId", subject.SubjectId},
                { "SubjectName",subject.Subject}
            });
        }
    }

    async void Back_Clicked(object sender,EventArgs e)
    {
        await Shell.Current.GoToAsync("//dashboard", true);
    }

    protected override bool OnBackButtonPressed()
    {
         MainThread.InvokeOnMainThreadAsync(async () =>
        {
            await Shell.Current.GoToAsync("//dashboard", true);
        });

        return true;
    }
}
