/*
 * Runs a timed multiple-choice exam: when the page appears it loads the questions for the exam,
 * set and subject passed in as Shell query parameters, builds one numbered button per question and
 * shows the current question with its option buttons. Chosen answers are kept in one dictionary
 * keyed by question id, and both the option highlighting and the navigation button colours read
 * from it. A one-second timer counts the remaining time down, turns the label red at the warning
 * threshold and submits when it reaches zero. Submitting scores the answers as a rounded
 * percentage, saves it with the time spent and opens the results page with a per-question
 * breakdown.
 */
using ClientCBTMobile.Models;
using ClientCBTMobile.Services;
using System.Text.Json;
using Microsoft.Maui.Dispatching;


namespace ClientCBTMobile.Pages
{
    [QueryProperty(nameof(ExamId), "ExamId")]
    [QueryProperty(nameof(SubjectId), "SubjectId")]
    [QueryProperty(nameof(SetId), "SetId")]
    [QueryProperty(nameof(ExamName), "ExamName")]
    [QueryProperty(nameof(ExamSet), "ExamSet")]
    [QueryProperty(nameof(SubjectName), "SubjectName")]

    public partial class QuizPage : ContentPage
    {
        /// <summary>
        /// Raises Elapsed on a background thread; once time runs out or the quiz is submitted it is
        /// disposed and set to null, so every later use goes through null-conditional access.
        /// </summary>
        private System.Timers.Timer? _timer; // keep reference

        /// <summary>
        /// Position of CurrentQuestion within Questions, recomputed by DisplayCurrent and used to
        /// pick which navigation button is highlighted.
        /// </summary>
        private int _currentIndex = 0;
        /// <summary>
        /// Decremented once per tick; time spent at submission is total minus this, e.g. 300 − 45 =
        /// 255 seconds.
        /// </summary>
        private int _timeLeftSeconds;
        private int _timeTotalSeconds;
        /// <summary>
        /// Remaining seconds at or below which the timer label turns red.
        /// </summary>
        private int _warningThresholdSeconds;
        /// <summary>
        /// Filled from the matching query parameters named in the attributes above, then used to
        /// load the questions and to save the score.
        /// </summary>
        public int ExamId { get; set; }
        public int SubjectId { get; set; }
        public int SetId { get; set; }

        public string ExamName { get; set; } = "";
        public string ExamSet { get; set; } = "";

        private Question? CurrentQuestion { get; set; }
        public string SubjectName { get; set; } = "";

        /// <summary>
        /// Maps QuestionId to the chosen option letter; a question with no entry counts as
        /// unanswered and, when scoring, as wrong.
        /// </summary>
        private Dictionary<int, string> UserAnswers { get; set; } = new();
        List<Question> Questions = new();

        /// <summary>
        /// The timer is only configured here; LoadQuestionsAsync starts it once questions have
        /// arrived.
        /// </summary>
        public QuizPage()
        {
            InitializeComponent();

            _timer = new System.Timers.Timer();
            _timer.Interval = 1000;

            _timer.Elapsed += Timer_Elapsed;
        }
        private void StopTimer()
        {
            _timer?.Stop();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            Title = $"{ExamName} – {SubjectName} – Set {SetId}";
            await LoadQuestionsAsync(ExamId, SetId, SubjectId);
            // Sets the time allowance: unlicensed users get 300 s (05:00) with a 60 s warning,
            // licensed users get 3000 s (50:00) with a 300 s warning.
            if (!LicenseService.IsLicensed)
            {
                // limit free version
                _timeLeftSeconds = 300;
                _timeTotalSeconds = 300;
                _warningThresholdSeconds = 60;
                
            }
            else
            {
                _timeLeftSeconds = 3000;
                _timeTotalSeconds = 3000;
                _warningThresholdSeconds = 300;
                
            }

            // mark the quiz as running so leaving it asks for confirmation; none runs when no
            // questions were found and the page was closed
            NavigationGuard.IsQuizRunning = Questions.Count > 0;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            StopTimer();
        }

        /// <summary>
        /// The counter is decremented on the timer's thread, and all label work is then posted to
        /// the main thread because UI elements must be changed there.
        /// </summary>
        private void Timer_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
        {
            _timeLeftSeconds--;

            MainThread.BeginInvokeOnMainThread(async () =>
            {
                var ts = TimeSpan.FromSeconds(_timeLeftSeconds);
                // For example, 299 seconds left shows as "04:59".
                lblTimer.Text = ts.ToString(@"mm\:ss");

                if (_timeLeftSeconds <= _warningThresholdSeconds)
                {
                    
                    lblTimer.TextColor = Colors.Red;
                }
                else
                {
                    lblTimer.TextColor = Colors.Green;
                }

                // At zero the timer is disposed and nulled so no further ticks fire, and the
                // attempt is submitted without asking for confirmation.
                if (_timeLeftSeconds <= 0)
                {
                    _timer?.Dispose();
                    _timer = null;
                    await SubmitQuiz();
                }
            });
        }

        public async Task LoadQuestionsAsync(int examId, int setId, int subjectId)
        {
            try
            {
                // Now includes subjectId to fetch only questions for this subject
                var questions = await QuizService.GetQuestionsAsync(examId, setId, subjectId);

                // An empty or failed load alerts the user and pops the page before the timer is
                // ever started.
                if (questions == null || questions.Count == 0)
                {
                    await DisplayAlert("No Questions", "No questions found for the selected exam/set/subject.", "OK");
                    await Navigation.PopAsync();
                    return;
                }

                Questions = questions;
                CurrentQuestion = Questions.FirstOrDefault();

                // start timer only if we actually have questions
                _timer?.Start();
                GenerateQuestionNavButtons();
                DisplayCurrent();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Failed to load questions: " + ex.Message, "OK");
                await Navigation.PopAsync();
            }
        }


        /// <summary>
        /// Stops at the last question; Previous stops at the first in the same way.
        /// </summary>
        private void Next_Clicked(object sender, EventArgs e)
        {
            if (_currentIndex < Questions.Count - 1)
            {
                _currentIndex++;
                CurrentQuestion = Questions[_currentIndex];
                DisplayCurrent();
                UpdateNavButtonStates(); // highlight current question button
            }


        }

        private void Previous_Clicked(object sender, EventArgs e)
        {
            if (_currentIndex > 0)
            {
                _currentIndex--;
                CurrentQuestion = Questions[_currentIndex];
                DisplayCurrent();
                UpdateNavButtonStates(); // highlight current question button
            }



        }

        private async void Submit_Clicked(object sender, EventArgs e)
        {
            bool confirm = await DisplayAlert("Confirmation", "Are you sure you want to submit this test?", "Yes", "No");

            // No timer left means the quiz was already submitted, by an earlier tap or at zero.
            if (confirm && _timer != null)
            {
                _timer.Dispose();
                _timer = null;
                await SubmitQuiz();
            }
        }

        /// <summary>
        /// Both the score and the per-question results compare the stored letter with CorrectAnswer
        /// by exact string equality, so CorrectAnswer must use the same letter form as the option
        /// prefix, e.g. "B".
        /// </summary>
        private async Task SubmitQuiz()
        {

            int timeSpentSeconds = _timeTotalSeconds - _timeLeftSeconds;
            int score = CalculateScore(Questions, UserAnswers);
            await ScoreService.SaveScoreAsync(ExamId, SetId, SubjectId, score, timeSpentSeconds);

            // Build detailed results
            var detailedResults = Questions.Select(q => new QuestionResult
            {
                QuestionId = q.QuestionId,
                QuestionText = q.QuestionText,
                SelectedAnswer = UserAnswers.TryGetValue(q.QuestionId, out var sel) ? sel : "",
                CorrectAnswer = q.CorrectAnswer,
                Explanation = q.Explanation,
                IsCorrect = (q.CorrectAnswer == (UserAnswers.TryGetValue(q.QuestionId, out var ans) ? ans : ""))
            }).ToList();

            // Receives the breakdown together with the same time spent that was saved with the
            // score.
            await Navigation.PushAsync(new ResultsPage(detailedResults, timeSpentSeconds, ExamName, SubjectName, ExamSet));



        }

        /// <summary>
        /// Returns the percentage of correct answers as a whole number, e.g. 7 of 9 gives 77.78 and
        /// so 78; Math.Round rounds exact halves to even, so 1 of 8 gives 12.5 and so 12. An empty
        /// list returns 0 rather than dividing by zero.
        /// </summary>
        private int CalculateScore(List<Models.Question> questions, Dictionary<int, string> answers)
        {
            int correct = questions.Count(q => answers.TryGetValue(q.QuestionId, out var ans) && ans == q.CorrectAnswer);
            return questions.Count > 0 ? (int)Math.Round((double)correct / questions.Count * 100) : 0;
        }
        /// <summary>
        /// Rebuilds one round button per question, numbered from 1, that is light blue when
        /// answered and yellow otherwise.
        /// </summary>
        private void GenerateQuestionNavButtons()
        {
            questionNavLayout.Children.Clear();

            for (int i = 0; i < Questions.Count; i++)
            {
                var q = Questions[i];
                bool answered = UserAnswers.ContainsKey(q.QuestionId);

                Button btn = new Button
                {
                    Text = (i + 1).ToString(),
                    WidthRequest = 40,
                    HeightRequest = 40,
                    CornerRadius = 20,
                    BackgroundColor = answered ? Colors.LightBlue : Colors.Yellow, // Yellow for unanswered
                    TextColor = Colors.Black,
                    Margin = new Thickness(2)
                };

                // A for loop shares one variable across all iterations, so without this copy every
                // handler would see the final value of i, which equals Questions.Count and lies
                // outside the list.
                int indexCopy = i;
                btn.Clicked += (s, e) =>
                {
                    // Only CurrentQuestion is set here; DisplayCurrent then recomputes
                    // _currentIndex from it, so the highlight follows the click.
                    CurrentQuestion = Questions[indexCopy];
                    DisplayCurrent();         // update current question
                    UpdateNavButtonStates();  // highlight current question button
                };

                questionNavLayout.Children.Add(btn);
            }

            UpdateNavButtonStates(); // initial highlight
        }

        /// <summary>
        /// Derives _currentIndex from CurrentQuestion with IndexOf, falling back to 0 if the
        /// question is not in the list, then rebuilds the option buttons with any saved answer
        /// highlighted.
        /// </summary>
        private void DisplayCurrent()
        {
            if (CurrentQuestion == null)
                return;

            // Ensure index matches the current question in the list
            _currentIndex = Questions.IndexOf(CurrentQuestion);
            if (_currentIndex < 0) _currentIndex = 0;

            lblQuestionNo.Text = $"Question {_currentIndex + 1} of {Questions.Count}";
            lblQuestion.Text = CurrentQuestion.QuestionText ?? string.Empty;

            var options = CurrentQuestion.Options ?? Array.Empty<string>();

            // Clear existing option buttons
            optionsLayout.Children.Clear();

            // Find saved answer for this question (if any)
            string? savedLetter = null;
            if (UserAnswers.TryGetValue(CurrentQuestion.QuestionId, out var saved))
            {
                savedLetter = saved;
            }

            foreach (var opt in options)
            {
                // opt format: "A. Choice text"
                var letter = opt.Split('.')[0].Trim(); // capture single letter

                var btnOption = new Button
                {
                    Text = opt,
                    // Highlight if this option is the saved answer
                    BackgroundColor = savedLetter == letter ? Colors.LightBlue : Colors.LightGray,
                    TextColor = Colors.Black,
                    CornerRadius = 10,
                    Margin = new Thickness(5, 2)
                };

                // A click stores the letter at once and overwrites any earlier choice; the
                // navigation button colours are not repainted here and only change on the next
                // UpdateNavButtonStates call.
                btnOption.Clicked += (s, e) =>
                {
                    // Record the answer for the current question
                    UserAnswers[CurrentQuestion.QuestionId] = letter;

                    // Highlight only the clicked option; un-highlight others
                    foreach (var child in optionsLayout.Children.OfType<Button>())
                        child.BackgroundColor = Colors.LightGray;

                    btnOption.BackgroundColor = Colors.LightBlue;
                };

                optionsLayout.Children.Add(btnOption);
            }
        }
        /// <summary>
        /// Repaints every button by its answered state, then paints the current one dark blue with
        /// white text; this relies on child i matching Questions[i], the order
        /// GenerateQuestionNavButtons builds them in.
        /// </summary>
        private void UpdateNavButtonStates()
        {
            // Reset all button backgrounds
            for (int i = 0; i < questionNavLayout.Children.Count; i++)
            {
                if (questionNavLayout.Children[i] is Button btn)
                {
                    var q = Questions[i];
                    bool answered = UserAnswers.ContainsKey(q.QuestionId);

                    btn.BackgroundColor = answered ? Colors.LightBlue : Colors.Yellow;
                    btn.TextColor = Colors.Black;
                }
            }

            // Highlight current question button
            if (_currentIndex >= 0 && _currentIndex < questionNavLayout.Children.Count)
            {
                if (questionNavLayout.Children[_currentIndex] is Button currentBtn)
                {
                    currentBtn.BackgroundColor = Colors.DarkBlue;
                    currentBtn.TextColor = Colors.White;
                }
            }
        }

        /// <summary>
        /// Returns to the dashboard only after NavigationGuard confirms the exit.
        /// </summary>
        private async void Back_Clicked(object sender, EventArgs e)
        {
            var confirmed = await NavigationGuard.ConfirmQuizExit();

            if (confirmed) await Shell.Current.GoToAsync("//dashboard");

        }
        /// <summary>
        /// The confirmation runs asynchronously on the main thread, and the press is reported as
        /// handled, so the page stays until the user confirms leaving.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var confirmed = await NavigationGuard.ConfirmQuizExit();
                if (confirmed)     await Shell.Current.GoToAsync("//dashboard");
            });

            return true;
        }



    }
}
