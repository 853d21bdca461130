/*
 * Builds the MAUI app: the App class and the community toolkit. Each platform's entry point
 * (WinUI's App.xaml.cs) calls CreateMauiApp.
 */
using CommunityToolkit.Maui;

namespace ClientCBTMobile;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		var builder = MauiApp.CreateBuilder();
		builder
			.UseMauiApp<App>()
			.UseMauiCommunityToolkit();

		return builder.Build();
	}
}
