/*
 * Runs the app the way a user does: the console host started as its own process on one app data
 * folder (also its home, so saved PDFs land under it), with commands typed on standard input.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Microsoft.Data.Sqlite;

namespace ClientCBTMobile.Tests;

internal sealed class UserSession
{
    public static readonly string[] SaveProfile = ["menu Profile", "type NameEntry Ada Obi", "tap Continue"];
    public static readonly string[] OpenMathsQuiz = ["menu Exams", "tap UTME", "tap Mathematics", "tap Set 1"];

    public string AppData { get; } = Directory.CreateTempSubdirectory("cbt-").FullName;

    /// <summary>
    /// Where the app looks for the licence server; by default a local port where none listens.
    /// </summary>
    public string LicenseServer { get; set; } = "http://127.0.0.1:9";

    public string Run(params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "ClientCBTMobile.ConsoleHost.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        start.Environment["CBT_APPDATA"] = AppData;
        start.Environment["HOME"] = AppData;
        start.Environment["CBT_LICENSE_SERVER"] = LicenseServer;
        using var host = Process.Start(start)!;
        host.StandardInput.Write(string.Join("\n", commands) + "\n");
        host.StandardInput.Close();
        var output = host.StandardOutput.ReadToEndAsync();
        if (!output.Wait(TimeSpan.FromMinutes(3)))
        {
            host.Kill();
            throw new TimeoutException("The app did not finish: " + string.Join(" | ", commands));
        }
        return output.Result;
    }

    /// <summary>
    /// What each input line printed, its alerts and then its screen; item 0 is the start screen.
    /// </summary>
    public static string[] Steps(string output) => output.Split("\n\n", StringSplitOptions.RemoveEmptyEntries);

    public object? Query(string sql)
    {
        using var db = new SqliteConnection($"Data Source={Path.Combine(AppData, "QuizLite.db")};Pooling=False");
        db.Open();
        using var command = db.CreateCommand();
        command.CommandText = sql;
        return command.ExecuteScalar();
    }

    /// <summary>
    /// Starts the licence server stand-in on a free local port; Kill it to read what it printed.
    /// </summary>
    public static (Process Server, string Address) StartLicenseServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var server = Process.Start(new ProcessStartInfo("dotnet", $"{Path.Combine(AppContext.BaseDirectory, "LicenseServer.dll")} {port}")
        {
            RedirectStandardOutput = true
        })!;
        server.StandardOutput.ReadLine();
        return (server, $"http://127.0.0.1:{port}");
    }
}
