/*
 * Keeps the licence state of this copy. A copy is a demo until the licence server accepts a key:
 * ValidateAndSaveLicenseAsync posts the key to the server named by the CBT_LICENSE_SERVER setting
 * and, only on an accepting answer, saves the key in Preferences and switches CurrentLicense to
 * full. A saved key is read back at start. A refusal, an error or no network leaves the copy a
 * demo and returns false.
 */
using System.Net.Http.Json;
using System.Text.Json;
using ClientCBTMobile.Models;
using Microsoft.Maui.Storage;

namespace ClientCBTMobile.Services;

public static class LicenseService
{
    private const string LicenseKeyPreference = "LicenseKey";

    /// <summary>
    /// The licence server's address; the environment variable CBT_LICENSE_SERVER points it elsewhere.
    /// </summary>
    private static string ServerAddress =>
        Environment.GetEnvironmentVariable("CBT_LICENSE_SERVER") ?? "https://cbt.jalvivik.example/api/license";

    public static LicenseModel CurrentLicense { get; private set; } = new LicenseModel
    {
        IsDemo = string.IsNullOrEmpty(Preferences.Get(LicenseKeyPreference, ""))
    };

    public static bool IsLicensed => !CurrentLicense.IsDemo;

    public static async Task<bool> ValidateAndSaveLicenseAsync(string key)
    {
        try
        {
            using var client = new HttpClient();
            using var response = await client.PostAsJsonAsync(ServerAddress.TrimEnd('/') + "/activate", new { key });
            if (!response.IsSuccessStatusCode)
                return false;

            // Only an explicit "valid": true in the answer activates the key.
            using var answer = JsonDocument.Parse(await response.Content.ReadAsStringAsync());
            if (!answer.RootElement.TryGetProperty("valid", out var valid) || valid.ValueKind != JsonValueKind.True)
                return false;
        }
        catch (Exception)
        {
            // No network, no server or an unreadable answer.
            return false;
        }

        Preferences.Set(LicenseKeyPreference, key);
        CurrentLicense = new LicenseModel { IsDemo = false };
        return true;
    }
}
