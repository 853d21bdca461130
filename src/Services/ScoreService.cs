/*
 * Inserts and deletes rows of qzUserScores for the single local user. Scores are always stored
 * under user id 1, the same fixed id that UserService writes the profile name under.
 */
using System.Threading.Tasks;
using ClientCBTMobile.Data;
using Microsoft.Data.Sqlite;

namespace ClientCBTMobile.Services;

public static class ScoreService
{
    public static async Task SaveScoreAsync(int examId, int setId, int subjectId, int score, int timeSpentSeconds)
    {
        // Fixed single-user id, matching the row that SaveFullNameAsync writes in qzUsers.
        int userId = 1;
        using var conn = DatabaseHelper.GetConnection();
        await conn.OpenAsync();

        using var cmd = conn.CreateCommand();
        cmd.CommandText = @"
                INSERT INTO qzUserScores 
                (UserId, ExamId, SetId, SubjectId, Score, TimeSpent)
                VALUES (@uid, @eid, @sid, @subid, @score, @time);
            ";
        cmd.Parameters.AddWithValue("@uid", userId);
        cmd.Parameters.AddWithValue("@eid", examId);
        cmd.Parameters.AddWithValue("@sid", setId);
        cmd.Parameters.AddWithValue("@subid", subjectId);
        cmd.Parameters.AddWithValue("@score", score);
        cmd.Parameters.AddWithValue("@time", timeSpentSeconds);
        // A failure of the insert is caught and shown: a missing profile row breaks the foreign
        // key and is shown as a prompt to enter a full name in Profile, any other failure as an
        // error. Nothing is rethrown, so callers continue either way.
        try
        {
            await cmd.ExecuteNonQueryAsync();
        }
        catch (Exception ex)
        {
            bool unregistered = ex is SqliteException { SqliteExtendedErrorCode: 787 }; // SQLITE_CONSTRAINT_FOREIGNKEY
            await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert(
                unregistered ? "Unregistered" : "Error",
                unregistered ? "Go to 'Profile' menu and enter your full name." : "Failed to save score: " + ex.Message,
                "OK");
        }
    }

    /// <summary>
    /// Delete score by id.
    /// </summary>
    public static async Task DeleteScoreAsync(int scoreId)
    {
        using var conn = DatabaseHelper.GetConnection();
        await conn.OpenAsync();

        var cmd = conn.CreateCommand();
        cmd.CommandText = "DELETE FROM qzUserScores WHERE ScoreId=@id";
        cmd.Parameters.AddWithValue("@id", scoreId);

        // Deleting an id that does not exist removes no rows and raises no error.
        await cmd.ExecuteNonQueryAsync();
    }
}
