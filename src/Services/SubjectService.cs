/*
 * Loads every subject sorted by name through Dapper, mapping columns to properties by name. Unlike
 * QuizService, it sets no lock flags.
 */
using Dapper;
using ClientCBTMobile.Data;
using ClientCBTMobile.Models;

namespace ClientCBTMobile.Services;

public static class SubjectService
{
    public static async Task<List<SubjectModel>> GetAllSubjectsAsync()
    {
        using var conn = DatabaseInitializer.GetConnection();

        var sql = @"SELECT SubjectId, Subject FROM qzSubjects ORDER BY Subject;";
        var results = await conn.QueryAsync<SubjectModel>(sql);

        return results.AsList();
    }
}
