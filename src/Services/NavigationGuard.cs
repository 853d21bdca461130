/*
 * Tracks whether a quiz is running and asks before the user leaves one. The quiz page sets
 * IsQuizRunning when it appears, and the other pages clear it. ConfirmQuizExit answers true at
 * once when no quiz runs; otherwise it asks on the current page and returns the user's answer.
 */
namespace ClientCBTMobile.Services;

public static class NavigationGuard
{
    public static bool IsQuizRunning { get; set; }

    public static async Task<bool> ConfirmQuizExit()
    {
        if (!IsQuizRunning)
            return true;

        return await Shell.Current.CurrentPage.DisplayAlertAsync(
            "Exit Quiz",
            "A quiz is in progress and your answers will be lost. Leave anyway?",
            "Yes",
            "No");
    }
}
