/*
 * Reads exams, subjects, sets and questions from the local SQLite database, with each method
 * opening its own connection and reading rows into model objects. The current licence decides what
 * a demo user gets. Subjects and sets with an id above 2 are marked locked rather than removed,
 * and questions are cut to five per exam, set and subject. A missing licence counts as full
 * access.
 */
using ClientCBTMobile.Data;
using ClientCBTMobile.Models;
using Microsoft.Data.Sqlite;
using System.Text.Json;

namespace ClientCBTMobile.Services;

public static class QuizService
{
    public static async Task<List<Exam>> GetExamsAsync()
    {
        var list = new List<Exam>();
        using var conn = DatabaseHelper.GetConnection();
        await conn.OpenAsync();
        using var cmd = conn.CreateCommand();
        // Exams come back in the database's row order, and neither an ORDER BY nor demo locking
        // applies to them.
        cmd.CommandText = "SELECT ExamId, Exam FROM qzExams";
        using var reader = await cmd.ExecuteReaderAsync();
        while (await reader.ReadAsync())
            list.Add(new Exam { ExamId = reader.GetInt32(0), ExamName = reader.GetString(1) });
        return list;
    }

    public static async Task<List<SubjectModel>> GetSubjectsAsync()
    {
        using var conn = DatabaseHelper.GetConnection();
        await conn.OpenAsync();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = "SELECT SubjectId, Subject FROM qzSubjects ORDER BY Subject;";
        var results = new List<SubjectModel>();

        using var reader = await cmd.ExecuteReaderAsync();

        // Read once before the loop. A null CurrentLicense counts as not demo.
        bool isDemo = LicenseService.CurrentLicense?.IsDemo ?? false;

        while (await reader.ReadAsync())
        {
            // Locking follows the id, not the position. The list is sorted by name, so in demo
            // mode a subject with id 3 is locked wherever it lands, while ids 1 and 2 stay open.
            int subjectId = reader.GetInt32(0);
            string subject = reader.GetString(1);

            // 🔥 Jika demo, hanya subject 1 & 2 yang terbuka
            bool locked = isDemo && subjectId > 2;

            results.Add(new SubjectModel
            {
                SubjectId = subjectId,
                Subject = subject,
                IsLocked = locked
            });
        }

        return results;
    }

    public static async Task<List<ExamSetModel>> GetSetsAsync()
    {
        using var conn = DatabaseHelper.GetConnection();
        await conn.OpenAsync();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = "SELECT SetId, ExamSet FROM qzExamSets ORDER BY SetId;";
        var results = new List<ExamSetModel>();

        using var reader = await cmd.ExecuteReaderAsync();

        bool isDemo = LicenseService.CurrentLicense?.IsDemo ?? false;

        while (await reader.ReadAsync())
        {
            // Same rule as for subjects, but sets are sorted by SetId, so in demo mode ids 1, 2, 3
            // and 4 come out as open, open, locked and locked.
            int setId = reader.GetInt32(0);
            string set = reader.GetString(1);

            // 🔥 Demo locking: Set 1 & 2 is free, Set 3+ is PRO
            bool locked = isDemo && setId > 2;

            results.Add(new ExamSetModel
            {
                SetId = setId,
                ExamSet = set,
                IsLocked = locked
            });
        }

        return results;
    }

    public static async Task<List<Question>> GetQuestionsAsync(int examId, int setId, int subjectId)
    {
        var results = new List<Question>();
        using var conn = DatabaseHelper.GetConnection();
        await conn.OpenAsync();
        using var cmd = conn.CreateCommand();

        // Cek lisensi demo / full
        if (LicenseService.CurrentLicense?.IsDemo ?? false)
        {
            // Demo: ambil maksimal 5 soal saja
            cmd.CommandText = @"SELECT QuestionId, ExamId, SetId, SubjectId, QuestionText, Options, CorrectAnswer, Explanation
                                FROM qzQuestions WHERE ExamId = $exam AND SetId = $set AND SubjectId = $sub LIMIT 5";
            // Named parameters bind by name, so the order they are added in does not matter. With
            // LIMIT 5 and no ORDER BY, the five demo rows are whichever ones SQLite returns first.
            cmd.Parameters.AddWithValue("$exam", examId);
            cmd.Parameters.AddWithValue("$sub", subjectId);
            cmd.Parameters.AddWithValue("$set", setId);
        }
        else
        {
            // Full: ambil semua soal
            cmd.CommandText = @"SELECT QuestionId, ExamId, SetId, SubjectId, QuestionText, Options, CorrectAnswer, Explanation
                                FROM qzQuestions WHERE ExamId = $exam AND SetId = $set AND SubjectId = $sub";
            cmd.Parameters.AddWithValue("$exam", examId);
            cmd.Parameters.AddWithValue("$sub", subjectId);
            cmd.Parameters.AddWithValue("$set", setId);
        }

        using var reader = await cmd.ExecuteReaderAsync();
        while (await reader.ReadAsync())
        {
            // Columns are read by position and must match the SELECT order. Options is stored as a
            // JSON array of strings, so ["A","B","C"] becomes a three-element array.
            results.Add(new Question
            {
                QuestionId = reader.GetInt32(0),
                ExamId = reader.GetInt32(1),
                SetId = reader.GetInt32(2),
                SubjectId = reader.GetInt32(3),
                QuestionText = reader.GetString(4),
                Options = JsonSerializer.Deserialize<string[]>(reader.GetString(5)),
                CorrectAnswer = reader.GetString(6),
                Explanation = reader.GetString(7)
            });
        }
        return results;
    }
}
