/*
 * Stores and reads the full name of the one offline user, always under user id 1.
 */
using ClientCBTMobile.Data;
using Microsoft.Data.Sqlite;
using Microsoft.Maui.Storage;

namespace ClientCBTMobile.Services;

/// <summary>
/// Service for managing user profile (offline single user).
/// </summary>
public static class UserService
{
    public static async Task SaveFullNameAsync(string fullName)
    {
        using var conn = DatabaseHelper.GetConnection();
        await conn.OpenAsync();

        using var cmd = conn.CreateCommand();
        // Upsert: the first save inserts row 1, and later saves overwrite its FullName, so the
        // table keeps a single row for this id.
        cmd.CommandText = @"
                INSERT INTO qzUsers (UserId, FullName) 
                VALUES (1, @fn)
                ON CONFLICT(UserId) DO UPDATE SET FullName = @fn;
            ";
        cmd.Parameters.AddWithValue("@fn", fullName);

        cmd.ExecuteNonQuery();

        // simpan ke Preferences supaya bisa diakses tanpa DB
        Preferences.Set("UserId", 1);
        Preferences.Set("FullName", fullName);
    }

    public static async Task<string> GetFullNameAsync()
    {
        using var conn = DatabaseHelper.GetConnection();
        await conn.OpenAsync();

        using var cmd = conn.CreateCommand();
        cmd.CommandText = "SELECT FullName FROM qzUsers WHERE UserId = 1";

        var result = await cmd.ExecuteScalarAsync();
        // Returns an empty string when no row exists or FullName is null, so the PDF then shows a
        // blank candidate name.
        return result?.ToString() ?? string.Empty;
    }

}
