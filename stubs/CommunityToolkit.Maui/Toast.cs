/*
 * Stand-in for the CommunityToolkit.Maui package, which the package registry here does not serve.
 * It holds only what the app calls: UseMauiCommunityToolkit() on the app builder, ToastDuration,
 * and Toast.Make(...).Show(), which writes "TOAST <text>" to the console in place of the
 * platform's toast.
 */
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>
        /// The toolkit registers no services that the app uses, so the builder is returned as is.
        /// </summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration
    {
        Short,
        Long
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public sealed class Toast
    {
        private readonly string _text;

        private Toast(string text) => _text = text;

        /// <summary>
        /// Duration and text size only shape the platform's toast, so the console line ignores them.
        /// </summary>
        public static Toast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14)
            => new Toast(message);

        public Task Show(CancellationToken token = default)
        {
            Console.WriteLine($"TOAST {_text}");
            return Task.CompletedTask;
        }
    }
}
