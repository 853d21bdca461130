/*
 * Shows a finished exam's results. The constructor stores the full result list and exam labels,
 * copies the list into a bound collection and writes the summary line once. The switch rebuilds
 * that collection to show all answers or only wrong ones, while the PDF export always uses the
 * full list. Both back paths go to the dashboard route.
 */
namespace ClientCBTMobile.Pages;

using ClientCBTMobile.Models;
using ClientCBTMobile.Services;
using System.Collections.ObjectModel;

public partial class ResultsPage : ContentPage
{
    private readonly List<QuestionResult> _allResults;
    private readonly int _timeSpentSeconds;
    private readonly string _examName;
    private readonly string _subjectName;
    private readonly string _setName;

    // Binding property
    public ObservableCollection<QuestionResult> DisplayedResults { get; set; }

    public ResultsPage(List<QuestionResult> results, int timeSpentSeconds = 0,
        string examName = "", string subjectName = "", string setName = "")
    {
        InitializeComponent();
        _allResults = results;
        _timeSpentSeconds = timeSpentSeconds;
        _examName = examName;
        _subjectName = subjectName;
        _setName = setName;

        // A separate collection, so filtering never removes items from _allResults.
        DisplayedResults = new ObservableCollection<QuestionResult>(_allResults);
        cvResults.ItemsSource = DisplayedResults;
        DisplaySummary();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        NavigationGuard.IsQuizRunning = false;
    }

    void DisplaySummary()
    {
        int total = _allResults.Count;
        int correct = _allResults.Count(r => r.IsCorrect);
        int wrong = total - correct;
        // Rounds to the nearest whole percent, so 7 correct of 9 is 77.8 and shows as 78; zero
        // questions gives 0 instead of dividing by zero.
        int percentage = total > 0 ? (int)Math.Round((double)correct / total * 100) : 0;
        // Whole minutes and leftover seconds, so 125 seconds gives "2m 5s".
        string timeText = $"{_timeSpentSeconds / 60}m {_timeSpentSeconds % 60}s";

        lblSummary.Text = $"Total: {total} | Correct: {correct} | Wrong: {wrong} | Score: {percentage}% | Time: {timeText}";
    }

    void SwitchIncorrectOnly_Toggled(object sender, ToggledEventArgs e)
    {
        // Refills the same bound collection instead of replacing it, so the view keeps its source.
        DisplayedResults.Clear();
        var filtered = e.Value
            ? _allResults.Where(r => !r.IsCorrect)
            : _allResults;
        foreach (var item in filtered)
            DisplayedResults.Add(item);
    }

    async void BtnSavePdf_Clicked(object sender, EventArgs e)
    {
        await PdfService.SaveResultsAsync(_allResults, _timeSpentSeconds,
            _examName, _subjectName, _setName);
    }

    async void Back_Clicked(object sender, EventArgs e)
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
