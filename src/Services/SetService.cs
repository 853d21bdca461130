/*
 * Loads every exam set ordered by id through Dapper, which opens the connection itself and maps
 * columns onto properties by name. No lock flags are set.
 */
using Dapper;
using ClientCBTMobile.Data;
using ClientCBTMobile.Models;

namespace ClientCBTMobile.Services;

public static class SetService
{
    public static async Task<List<ExamSetModel>> GetAllSetsAsync()
    {
        using var conn = DatabaseInitializer.GetConnection();

        var sql = @"SELECT SetId, ExamSet FROM qzExamSets ORDER BY SetId;";
        var results = await conn.QueryAsync<ExamSetModel>(sql);

        return results.AsList();
    }
}
