/*
 * The application: holds the converters the pages name as resources, and prepares the database
 * (copying the packaged seed into app data when missing) before the shell is built, because
 * AppShell's constructor already reads the stored user name.
 */
using ClientCBTMobile.Data;

namespace ClientCBTMobile;

public partial class App : Application
{
	public App()
	{
		InitializeComponent();

		// Run off the UI thread so that the copy's continuations do not wait for the blocked
		// UI thread.
		Task.Run(async () =>
		{
			await DatabaseHelper.EnsureDatabaseExistsAsync();
			await DatabaseInitializer.InitAsync();
		}).Wait();
	}

	protected override Window CreateWindow(IActivationState? activationState)
	{
		return new Window(new AppShell());
	}
}
