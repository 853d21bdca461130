/*
 * The License page: activation against the licence server stand-in, the purchase link and
 * Continue, driven through the console host.
 */
using Xunit;

namespace ClientCBTMobile.Tests;

public class LicenseTests
{
    /// <summary>
    /// The text shown whenever activation fails, whether the server refuses the key or cannot be
    /// reached.
    /// </summary>
    private const string Refused = "Label StatusLabel: Invalid or already used license.";

    [Fact]
    public void ActivationNeedsAKeyAndIsRefusedByTheServer()
    {
        // Starts the server on a free local port and points this session's host at it.
        var (server, address) = UserSession.StartLicenseServer();
        var user = new UserSession { LicenseServer = address };

        string output = user.Run("tap Activate Licence Key", "type LicenseEntry ABCD-1234-EFGH-5678", "tap Activate Licence Key", "menu Exams");
        // Killing the server ends its output, so ReadToEnd below returns everything it logged.
        server.Kill();

        // The first tap, with no key, only shows the empty-key message. The key typed afterwards
        // reaches the server, which logs it as refused.
        Assert.Contains("Label StatusLabel: License key cannot be empty.", output);
        Assert.Contains(Refused, output);
        Assert.Contains("REFUSED ABCD-1234-EFGH-5678", server.StandardOutput.ReadToEnd());
        // After the refusal, Exams still opens the demo dashboard, and a later run still shows the
        // License menu item.
        Assert.Contains("== JalviVikCBT (DEMO) ==", output);
        Assert.Contains("MENU License: visible", user.Run("menu"));
    }

    [Fact]
    public void ActivationWithoutAServerIsRefused()
    {
        // The default LicenseServer is a local port with nothing listening, so the request fails
        // and shows the same refusal text.
        var user = new UserSession();

        Assert.Contains(Refused, user.Run("type LicenseEntry ABCD-1234-EFGH-5678", "tap Activate Licence Key"));
    }

    [Fact]
    public void PurchaseOpensTheShop()
    {
        Assert.Contains("BROWSER https://cbt.jalvivik.example/license-key", new UserSession().Run("tap Purchase License Key"));
    }

    [Fact]
    public void ContinueOpensSetupUntilANameIsSaved()
    {
        var user = new UserSession();

        // Without a saved name, Continue leads to Setup. After SaveProfile in an earlier run on
        // the same folder, it leads to the dashboard.
        Assert.Contains("== Setup ==\nLabel WelcomeLabel: Welcome! Enter Your Full Name", user.Run("tap Continue"));
        user.Run(UserSession.SaveProfile);
        Assert.StartsWith("== JalviVikCBT (DEMO) ==", UserSession.Steps(user.Run("tap Continue"))[1]);
    }
}
