/*
 * Shows any saved full name when the page is built. On Continue it trims the entry, rejects a
 * blank name with a status message, saves the name through UserService and goes to the dashboard
 * route.
 */
using ClientCBTMobile.Services;

namespace ClientCBTMobile.Pages;

public partial class SetupPage : ContentPage
{
    public SetupPage()
    {
        InitializeComponent();
        // Each .Result blocks the constructor until the stored name has been read.
        this.NameEntry.Text = UserService.GetFullNameAsync().Result;
        if (UserService.GetFullNameAsync().Result != "") 
            this.WelcomeLabel.Text = "Welcome! " + UserService.GetFullNameAsync().Result;
        Shell.SetBackButtonBehavior(this, new BackButtonBehavior { IsVisible = false });
    }

    private async void ContinueButton_Clicked(object sender, EventArgs e)
    {
        var fullName = NameEntry.Text?.Trim() ?? string.Empty;

        if (string.IsNullOrWhiteSpace(fullName))
        {
            StatusLabel.Text = "Full Name cannot be empty.";
            return;
        }

        await UserService.SaveFullNameAsync(fullName);
        
        await Shell.Current.GoToAsync("//dashboard");
    }
}
