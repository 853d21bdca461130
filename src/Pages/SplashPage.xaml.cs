/*
 * Code-behind for the splash page: it builds the XAML view, then, on appearing, waits five seconds
 * without navigating anywhere.
 */
using Microsoft.Maui.Controls;

namespace ClientCBTMobile.Pages;

public partial class SplashPage : ContentPage
{
    public SplashPage()
    {
        InitializeComponent();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        try
        {
            await Task.Delay(5000);
        }
        catch
        {
        }
    }
}
