/*
 * Locates the app's database file in app data storage, copies the packaged seed database there
 * when it is missing, and reads the score history joined with exam, subject and set names. Every
 * call builds and opens its own connection, so there is no shared state. EnsureDatabaseExistsAsync
 * must run before GetScoresHistoryAsync, or the query finds no tables.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ClientCBTMobile.Models;
using Microsoft.Data.Sqlite;
using Microsoft.Maui.Storage;

namespace ClientCBTMobile.Data
{
    public static class DatabaseHelper
    {
        /// <summary>
        /// Recomputed on every access; the file name must match the one in
        /// EnsureDatabaseExistsAsync.
        /// </summary>
        private static string DbFilePath => Path.Combine(FileSystem.AppDataDirectory, "QuizLite.db");

        private static string ConnectionString => "Data Source=" + DbFilePath + ";";

        public static SqliteConnection GetConnection()
        {
            // The connection is returned unopened, and the caller owns and disposes it.
            return new SqliteConnection(ConnectionString);
        }

        /// <summary>
        /// Copies the bundled seed database into app storage if it is not there yet.
        /// </summary>
        public static async Task EnsureDatabaseExistsAsync()
        {
            string targetPath = Path.Combine(FileSystem.AppDataDirectory, "QuizLite.db");
            // Only existence is checked, so an empty or partly written file counts as present and
            // is never reseeded.
            if (File.Exists(targetPath))
            {
                return;
            }

            using Stream seedStream = await FileSystem.OpenAppPackageFileAsync("QuizLite.db");
            using FileStream newDb = File.OpenWrite(targetPath);
            await seedStream.CopyToAsync(newDb);
        }

        /// <summary>
        /// Returns all recorded scores, newest first.
        /// </summary>
        public static async Task<List<ScoreHistoryItem>> GetScoresHistoryAsync()
        {
            var list = new List<ScoreHistoryItem>();

            using SqliteConnection conn = GetConnection();
            await conn.OpenAsync();

            using SqliteCommand cmd = conn.CreateCommand();
            // LEFT JOINs keep score rows whose exam, subject or set id has no match, and those
            // name columns come back NULL.
            cmd.CommandText = @"
            SELECT 
                s.ScoreId,
                e.Exam,
                sub.Subject,
                st.ExamSet,
                s.Score,
                s.DateTaken
            FROM qzUserScores s
            LEFT JOIN qzExams e ON s.ExamId = e.ExamId
            LEFT JOIN qzSubjects sub ON s.SubjectId = sub.SubjectId
            LEFT JOIN qzExamSets st ON s.SetId = st.SetId
            ORDER BY s.DateTaken DESC";

            using SqliteDataReader reader = await cmd.ExecuteReaderAsync();
            while (await reader.ReadAsync())
            {
                // NULL names and dates become empty strings, but ScoreId and Score are read
                // without a null check.
                list.Add(new ScoreHistoryItem
                {
                    ScoreId = reader.GetInt32(0),
                    ExamName = reader.IsDBNull(1) ? "" : reader.GetString(1),
                    SubjectName = reader.IsDBNull(2) ? "" : reader.GetString(2),
                    ExamSet = reader.IsDBNull(3) ? "" : reader.GetString(3),
                    Score = reader.GetInt32(4),
                    DateTaken = reader.IsDBNull(5) ? "" : reader.GetString(5)
                });
            }

            // An empty score table gives an empty list, not null.
            return list;
        }
    }
}
