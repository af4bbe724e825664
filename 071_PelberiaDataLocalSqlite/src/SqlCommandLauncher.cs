/*
 * Runs SQLite statements for the local store. ExecuteCommand prepares one statement and executes
 * it once per parameter set inside a single transaction. ExecuteQuery returns the doc column of
 * each matching row as a stream. Both methods log failures through Serilog, turn a SqliteException
 * into a LocalDbException subtype chosen by its error code, and wrap any other exception in
 * InvalidOperationException; the caller supplies and owns the open connection.
 */
using Microsoft.Data.Sqlite;
using Serilog;
using SQLitePCL;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;

namespace Pelberia.Data.Local.Sqlite;

public static class SqlCommandLauncher
{
    /// <summary>
    /// Returns the rows affected, summed over all parameter sets; for example, three single-row
    /// upserts return 3. An empty batch runs the statement once with no parameters, as CREATE
    /// statements need. Either every set commits or the whole transaction is rolled back.
    /// </summary>
    public static async Task<int> ExecuteCommand(DbConnection connection, string commandText,
        CommandParamsBatch parametersBatch)
    {
        await using var cmd = connection.CreateCommand();
        cmd.CommandText = commandText;

        // Binds the first set before preparing so its parameter names are known when the statement
        // is prepared; the loop below binds every set again, the first one included.
        if (parametersBatch.Count > 0)
        {
            foreach (var (paramName, value) in parametersBatch[0])
                cmd.Parameters.Add(new SqliteParameter(paramName, value));
        }

        try
        {
            await cmd.PrepareAsync();
        }
        catch (SqliteException e)
        {
            Log.Error(e, "Error preparing command, ErrorCode: {ErrorCode}, CMD: {CmdText}", e.SqliteErrorCode, cmd.CommandText);
            throw TranslateException(e);
        }
        catch (Exception e)
        {
            Log.Error(e, "Error preparing command, CMD: {CmdText}", cmd.CommandText);
            throw new InvalidOperationException("Error during SQLite command preparation", e);
        }

        // The transaction starts only after preparation succeeds, so a preparation failure leaves
        // nothing to roll back.
        await using var tx = await connection.BeginTransactionAsync();
        try
        {
            cmd.Transaction = tx;

            var rowsAffected = 0;
            foreach (var parameterBatch in parametersBatch)
            {
                // Parameters are replaced rather than updated, so every set must carry every name
                // the statement uses.
                cmd.Parameters.Clear();
                foreach (var (paramName, value) in parameterBatch)
                    cmd.Parameters.Add(new SqliteParameter(paramName, value));

                rowsAffected += await cmd.ExecuteNonQueryAsync();
            }

            if (parametersBatch.Count == 0)
            {
                rowsAffected += await cmd.ExecuteNonQueryAsync();
            }

            await tx.CommitAsync();
            return rowsAffected;
        }
        catch (SqliteException e)
        {
            Log.Error(e, "Error during command, ErrorCode: {ErrorCode}, CMD: {CmdText}", e.SqliteErrorCode, cmd.CommandText);
            await tx.RollbackAsync();
            throw TranslateException(e);
        }
        catch (Exception e)
        {
            Log.Error(e, "Error during command, CMD: {CmdText}", cmd.CommandText);
            await tx.RollbackAsync();
            throw new InvalidOperationException("Error during SQLite command", e);
        }
    }

    /// <summary>
    /// Table and predicate are inserted into the SQL text as given, so they must come from code
    /// such as SqlExpressionParser, with values passed only as parameters. A null or empty
    /// predicate selects every row and binds no parameters. Reads run without a transaction.
    /// </summary>
    public static async Task<IList<Stream>> ExecuteQuery(DbConnection connection, string table,
        string predicate, CommandParam[] parameters)
    {
        await using var cmd = connection.CreateCommand();
        try
        {
            if (string.IsNullOrEmpty(predicate))
            {
                cmd.CommandText =
                    $"""
                    SELECT doc
                    FROM {table};
                    """;
            }
            else
            {
                cmd.CommandText =
                    $"""
                    SELECT doc
                    FROM {table}
                    WHERE {predicate};
                    """;

                cmd.Parameters.Clear();
                foreach (var (paramName, value) in parameters)
                    cmd.Parameters.Add(new SqliteParameter(paramName, value));
            }

            // The caller gets one stream per row, in reader order, and is responsible for
            // disposing them.
            var results = new List<Stream>();
            await using var reader = await cmd.ExecuteReaderAsync();
            while (await reader.ReadAsync())
            {
                var json = reader.GetStream(0);
                results.Add(json);
            }
            return results;
        }
        catch (SqliteException e)
        {
            Log.Error(e, "Error during query, ErrorCode: {ErrorCode}, CMD: {CmdText}", e.SqliteErrorCode, cmd.CommandText);
            throw TranslateException(e);
        }
        catch (Exception e)
        {
            Log.Error(e, "Error during query, CMD: {CmdText}", cmd.CommandText);
            throw new InvalidOperationException("Error during SQLite query", e);
        }
    }

    /// <summary>
    /// Maps SQLite result codes to the store's exceptions: read-only, cannot-open and auth become
    /// UnauthorizedAccessLocalDbException; corruption becomes CorruptedLocalDbException; I/O errors
    /// and a full disk both become NoSpaceAvailableLocalDbException; any other code, SQLITE_ERROR
    /// included, becomes a plain LocalDbException.
    /// </summary>
    private static LocalDbException TranslateException(SqliteException e)
    {
        return e.SqliteErrorCode switch
        {
            raw.SQLITE_ERROR =>
                new LocalDbException("Error during SQLite operation", e),
            raw.SQLITE_READONLY
                or raw.SQLITE_CANTOPEN
                or raw.SQLITE_AUTH =>
                    new UnauthorizedAccessLocalDbException("Unauthorized access to local database", e),
            raw.SQLITE_CORRUPT =>
                new CorruptedLocalDbException("Local database is corrupted", e),
            raw.SQLITE_IOERR
                or raw.SQLITE_FULL =>
                    new NoSpaceAvailableLocalDbException("Disk is full", e),
            _ => new LocalDbException("Error during SQLite operation", e)
        };
    }
}
