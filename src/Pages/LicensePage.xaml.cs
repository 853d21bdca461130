/*
 * Handles the licence page: an entered key is checked and saved through LicenseService, the
 * purchase site opens in the system browser, or the user continues with the limited version. A
 * successful activation goes to the dashboard route, and Continue goes to the dashboard when a
 * full name is saved or to SetupPage when it is not.
 */
using System;
using ClientCBTMobile.Services;

namespace ClientCBTMobile.Pages;

public partial class LicensePage : ContentPage
{
    public LicensePage()
    {
        // Must run first, because it assigns the named elements such as lblInfo that the next
        // lines use.
        InitializeComponent();

        // Advisory message only, no persistence
        lblInfo.Text =
            "A License Key must be purchased and activated to use the full version of JalviVikCBT. Click 'Continue' button or 'Exams' menu to continue using the app.";

        // Disable Back navigation on this page
        Shell.SetBackButtonBehavior(this, new BackButtonBehavior
        {
            IsVisible = false
        });
    }

    private async void ActivateButton_Clicked(object sender, EventArgs e)
    {
        // Trimming before the check means a key made only of spaces is rejected here and never
        // reaches LicenseService.
        var key = LicenseEntry?.Text?.Trim() ?? string.Empty;

        if (string.IsNullOrWhiteSpace(key))
        {
            StatusLabel.Text = "License key cannot be empty.";
            return;
        }

        var isValid = await LicenseService.ValidateAndSaveLicenseAsync(key);

        if (isValid)
        {
            // Accept and navigate forward
            await Shell.Current.GoToAsync("//dashboard");
        }
        else
        {
            // The user stays on this page to retry, and the typed key is left in the entry.
            StatusLabel.Text = "Invalid or already used license.";
        }
    }

    private async void BuyButton_Clicked(object sender, EventArgs e)
    {
        try
        {
            var url = new Uri("https://cbt.jalvivik.example/license-key");
            await Launcher.Default.OpenAsync(url);
        }
        catch (Exception ex)
        {
            // Catching here keeps a launcher failure from escaping the async void handler, and the
            // reason is shown in an alert instead.
            await DisplayAlert("Error", "Could not open website: " + ex.Message, "OK");
        }
    }

    private async void ContinueButton_Clicked(object sender, EventArgs e)
    {
        string name = UserService.GetFullNameAsync().Result;
        // Any non-empty saved name counts as a finished profile.
        if(name != "")
        {
            await Shell.Current.GoToAsync("//dashboard");
        }
        else
        {
            // User has not yet set up their profile
            await Shell.Current.GoToAsync("SetupPage");
        }
        
    }   


}
