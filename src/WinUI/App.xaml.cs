/*
 * Windows entry point for the MAUI app. It loads its XAML and hands construction of the app to
 * MauiProgram.CreateMauiApp.
 */
namespace ClientCBTMobile.WinUI;

/// <summary>
/// Provides application-specific behavior to supplement the default Application class.
/// </summary>
public partial class App : MauiWinUIApplication
{
    /// <summary>
    /// Initializes the singleton application object.
    /// </summary>
    public App()
    {
        this.InitializeComponent();
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
