/*
 * Registers routes for the quiz screens so they can be opened by name, then shows or hides the
 * profile and license menu entries based on the stored user name and license state. It also
 * handles the two menu actions, opening the website and quitting.
 */
using ClientCBTMobile.Pages;
using ClientCBTMobile.Services;

namespace ClientCBTMobile;

public partial class AppShell : Shell
{
	public AppShell()
	{
		// This must run before the visibility checks below, because it creates profileItem and
		// licenseItem from the XAML.
		InitializeComponent();

		// Register navigation routes

		// Core app screens
		Routing.RegisterRoute("SplashPage", typeof(SplashPage));
		Routing.RegisterRoute("LicensePage", typeof(LicensePage));
		Routing.RegisterRoute("SetupPage", typeof(SetupPage));

		// Main user flow
		Routing.RegisterRoute("subjects", typeof(SubjectSelectionPage));
		Routing.RegisterRoute("sets", typeof(SetSelectionPage));
		Routing.RegisterRoute("quiz", typeof(QuizPage));
		Routing.RegisterRoute("results", typeof(ResultsPage));

		// Flyout menu background color
		FlyoutBackgroundColor = Color.FromArgb("#D3D3D3");

		// Show the profile entry only while no user name is stored
		if (UserService.GetFullNameAsync().Result != "")
			profileItem.IsVisible = false;
		else
			profileItem.IsVisible = true;

		// If the product is not licensed, show the license page
		if (!LicenseService.IsLicensed)
            licenseItem.IsVisible = true;
        else
			licenseItem.IsVisible = false;
    }

	/// <summary>
	/// Exits the application once leaving is confirmed.
	/// </summary>
	private async void Exit_Clicked(object sender, EventArgs e)
	{
		// Quit runs only when the guard returns true, so declining the prompt leaves the app open.
		if (await NavigationGuard.ConfirmQuizExit())
			Application.Current.Quit();
	}

	private async void Web_Clicked(object sender, EventArgs e)
	{
		try
		{
			Uri uri = new Uri("https://www.jalvivik.com");
			await Launcher.Default.OpenAsync(uri);
		}
		catch (Exception ex)
		{
			// The failure is shown as an alert so it does not escape this async void handler,
			// where it would crash the app.
			await DisplayAlert("Error", "Could not open website: " + ex.Message, "OK");
		}
	}
}
