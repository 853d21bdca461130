/*
 * Console stand-in for the Windows (WinUI) host and its renderer, which cannot run here. It does
 * the platform's part and no more: it starts the app only through MauiProgram.CreateMauiApp(),
 * as src/WinUI/App.xaml.cs does, on a single UI thread, opens its window and shell, and renders
 * the current page as text. Commands come from standard input, one a line (a file of commands
 * can be piped in; end of input quits); after each the host lets the UI settle and prints the
 * screen. Commands: show, tap <text>, type <EntryName> <text>, toggle <SwitchName>, check <n>,
 * menu, menu <Title>, go <route>, back, wait <seconds>, quit. An alert with two buttons takes the
 * next line as its answer ("yes" accepts).
 */
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;

namespace ClientCBTMobile.ConsoleHost;

public static class Program
{
    public static void Main()
    {
        var host = new AppHost();
        host.Start();
        host.PrintScreen();
        string? line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            host.Execute(line);
    }
}

public sealed class AppHost
{
    private static readonly Dictionary<string, string> ColorNames = typeof(Colors)
        .GetFields(BindingFlags.Public | BindingFlags.Static)
        .GroupBy(f => ((Color)f.GetValue(null)!).ToArgbHex(true))
        .ToDictionary(g => g.Key, g => g.First().Name);

    private readonly ConditionalWeakTable<CollectionView, Realized> _lists = new();
    private TaskCompletionSource<bool>? _pendingAlert;
    private Window _window = null!;

    public UiLoop Loop { get; } = new();

    private Shell Shell => (Shell)_window.Page!;

    private sealed record Realized(List<object> Items, List<View> Views);

    /// <summary>
    /// Starts the app on a fresh UI thread, with app data in CBT_APPDATA (default: a folder
    /// under the user's local application data).
    /// </summary>
    public void Start()
    {
        string appData = Environment.GetEnvironmentVariable("CBT_APPDATA")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ClientCBTMobile");
        Loop.Invoke(() =>
        {
            DispatcherProvider.SetCurrent(Loop);
            Essentials.Install(appData);
            MauiApp mauiApp = MauiProgram.CreateMauiApp();
            var context = new HostContext(mauiApp.Services, ShowAlert);
            var app = (Application)mauiApp.Services.GetRequiredService<IApplication>();
            app.Handler = new HostHandler(context, command =>
            {
                if (command == "Terminate")
                    Quit();
            });
            _window = (Window)((IApplication)app).CreateWindow(null);
            _window.DescendantAdded += (_, e) => EnablePage(e.Element);
            _window.Handler = new HostHandler(context);
            EnablePage(Shell);
            Shell.Handler = new HostHandler(context);
            Shell.PropertyChanging += (_, e) =>
            {
                if (e.PropertyName == nameof(Shell.CurrentItem))
                    Shell.CurrentPage?.SendDisappearing();
            };
            Shell.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName is nameof(Shell.CurrentItem) or nameof(Shell.CurrentState))
                    ShowCurrentContent();
            };
            ShowCurrentContent();
        });
        Settle();
    }

    public void Settle() => Loop.Settle(() => _pendingAlert != null);

    /// <summary>
    /// Shell makes no page for its current item without a platform, so the host asks for it.
    /// </summary>
    private void ShowCurrentContent()
        => ((IShellContentController)Shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();

    private static void EnablePage(Element element)
    {
        if (element is Page page)
            typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)!.SetValue(page, true);
    }

    private Task<bool> ShowAlert(Page page, AlertArguments alert)
    {
        string buttons = alert.Accept == null ? alert.Cancel : $"{alert.Accept}/{alert.Cancel}";
        Console.WriteLine($"ALERT {alert.Title}: {alert.Message} [{buttons}]");
        if (alert.Accept == null)
            return Task.FromResult(false);
        _pendingAlert = new TaskCompletionSource<bool>();
        return _pendingAlert.Task;
    }

    /// <summary>
    /// What Application.Quit() does on the platform: the app ends.
    /// </summary>
    private static void Quit()
    {
        Console.WriteLine("QUIT");
        Console.Out.Flush();
        Environment.Exit(0);
    }

    /// <summary>
    /// Runs one input line: the answer to a waiting alert, or a command; then prints the screen.
    /// </summary>
    public void Execute(string line)
    {
        line = line.Trim();
        string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string command = words.Length > 0 ? words[0] : "";
        string rest = words.Length > 1 ? words[1] : "";
        if (_pendingAlert != null)
        {
            var alert = _pendingAlert;
            _pendingAlert = null;
            Loop.Invoke(() => alert.SetResult(line.Equals("yes", StringComparison.OrdinalIgnoreCase)));
        }
        else if (command == "wait" && double.TryParse(rest, CultureInfo.InvariantCulture, out double seconds))
            Thread.Sleep(TimeSpan.FromSeconds(seconds));
        else if (command is not ("show" or ""))
            Loop.Invoke(() => Run(command, rest));
        Settle();
        PrintScreen();
    }

    private void Run(string command, string rest)
    {
        switch (command)
        {
            case "tap" when Find<Button>(b => b.Text == rest) is Button button:
                ((IButtonController)button).SendClicked();
                break;
            case "type" when rest.Split(' ', 2) is [var name, var text] && Find<Entry>(e => e.StyleId == name) is Entry entry:
                entry.Text = text;
                break;
            case "toggle" when Find<Switch>(s => s.StyleId == rest) is Switch toggle:
                toggle.IsToggled = !toggle.IsToggled;
                break;
            case "check" when int.TryParse(rest, out int n) && Visible(Shell.CurrentPage).FirstOrDefault(v => v.Item == n && v.Element is CheckBox).Element is CheckBox box:
                box.IsChecked = !box.IsChecked;
                break;
            case "menu" when rest == "":
                foreach (ShellItem item in Shell.Items)
                    Console.WriteLine(item is FlyoutItem ? $"MENU {item.Title}: {(item.IsVisible ? "visible" : "hidden")}" : $"MENU {item.Title} (menu item)");
                break;
            case "menu" when Shell.Items.FirstOrDefault(i => i.Title == rest && i.IsVisible) is ShellItem item:
                ((IShellController)Shell).OnFlyoutItemSelected(item);
                break;
            case "go":
                Go(() => Shell.GoToAsync(rest));
                break;
            case "back":
                ((IWindow)_window).BackButtonClicked();
                break;
            default:
                Console.WriteLine($"NOT FOUND {command} {rest}");
                break;
        }
    }

    private static async void Go(Func<Task> navigation)
    {
        try
        {
            await navigation();
        }
        catch (Exception ex)
        {
            Console.WriteLine($"NAVIGATION FAILED {ex.Message}");
        }
    }

    private T? Find<T>(Func<T, bool> match) where T : Element
        => Visible(Shell.CurrentPage).Select(v => v.Element).OfType<T>().FirstOrDefault(match);

    /// <summary>
    /// The visible elements of the page in tree order; Item is the number of the list item an
    /// element belongs to, or 0.
    /// </summary>
    private IEnumerable<(Element Element, int Item)> Visible(Element element, int item = 0)
    {
        if (element is VisualElement { IsVisible: false })
            yield break;
        yield return (element, item);
        if (element is CollectionView list)
        {
            var views = Realize(list);
            for (int i = 0; i < views.Count; i++)
                foreach (var child in Visible(views[i], i + 1))
                    yield return child;
        }
        else if (element is IVisualTreeElement tree)
        {
            foreach (var child in tree.GetVisualChildren().OfType<Element>())
                foreach (var inner in Visible(child, item))
                    yield return inner;
        }
    }

    /// <summary>
    /// Makes one view per item from the list's ItemTemplate, again whenever the items change.
    /// </summary>
    private List<View> Realize(CollectionView list)
    {
        var items = (list.ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new();
        if (_lists.TryGetValue(list, out var realized) && realized.Items.SequenceEqual(items))
            return realized.Views;
        realized?.Views.ForEach(v => list.RemoveLogicalChild(v));
        var views = items.Select(item =>
        {
            var view = (View)list.ItemTemplate.CreateContent();
            view.BindingContext = item;
            list.AddLogicalChild(view);
            return view;
        }).ToList();
        _lists.AddOrUpdate(list, new Realized(items, views));
        return views;
    }

    /// <summary>
    /// Prints the screen and a blank line, which ends the output of one command.
    /// </summary>
    public void PrintScreen() => Console.WriteLine(Loop.Invoke(RenderScreen));

    private string RenderScreen()
    {
        var page = Shell.CurrentPage;
        var screen = new System.Text.StringBuilder($"== {page?.Title} ==\n");
        int item = 0;
        foreach (var (element, n) in page == null ? [] : Visible(page))
        {
            if (n != item && n > 0)
                screen.Append($"#{n}\n");
            item = n;
            string? text = element switch
            {
                Label label => $"Label{Name(label)}: {label.Text}{ColorOf(label.TextColor)}",
                Entry entry => $"Entry{Name(entry)}: \"{entry.Text}\" ({entry.Placeholder})",
                Button button => $"Button: {button.Text}{ColorOf(button.BackgroundColor)}",
                Switch toggle => $"Switch{Name(toggle)}: {(toggle.IsToggled ? "on" : "off")}",
                CheckBox box => box.IsChecked ? "[x]" : "[ ]",
                _ => null
            };
            if (text == null)
                continue;
            if (((VisualElement)element).Opacity != 1)
                text += $" (opacity {((VisualElement)element).Opacity})";
            screen.Append(n > 0 ? "  " : "").Append(text).Append('\n');
        }
        return screen.ToString();
    }

    private static string Name(Element element) => string.IsNullOrEmpty(element.StyleId) ? "" : " " + element.StyleId;

    private static string ColorOf(Color? color)
        => color == null ? "" : $" [{ColorNames.GetValueOrDefault(color.ToArgbHex(true), color.ToArgbHex(true))}]";
}
