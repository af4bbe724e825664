/*
 * Stores a user's list of shared report ids as a JSON file named after the user id inside the
 * saved-reports folder. Load returns an empty model when the file is missing or cannot be read.
 * Save replaces the whole file with the given ids and creates the folder when needed.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Pelberia.Common;

namespace Pelberia.Baseball.Core.Services.ReportNotificationService;

internal sealed class SharedReportNotificationStorage
{
    private readonly string _storageFilePath;

    internal SharedReportNotificationStorage(string savedReportsPath, string userId)
    {
        // The user id becomes the file name as it stands, so user "abc" maps to abc.json in that
        // folder.
        _storageFilePath = Path.Combine(savedReportsPath, userId + ".json");
    }

    internal SharedReportNotificationModel Load()
    {
        if (!File.Exists(_storageFilePath))
        {
            return new SharedReportNotificationModel();
        }

        return Read(_storageFilePath);
    }

    public void Save(string[] savedReportsIds)
    {
        var model = new SharedReportNotificationModel
        {
            SharedReports = savedReportsIds
        };

        Save(_storageFilePath, model);
    }

    private SharedReportNotificationModel Read(string filePath)
    {
        var configuration = new SharedReportNotificationModel();

        if (!File.Exists(filePath))
        {
            return configuration;
        }

        // Malformed JSON is ignored without a log entry, and other failures are logged. In both
        // cases the empty model created above is returned.
        try
        {
            using (StreamReader sr = File.OpenText(filePath))
            {
                using (var reader = new JsonTextReader(sr))
                {
                    // Type names in the JSON are not honored and unknown properties are skipped,
                    // so only SharedReports is taken from the file.
                    var serializer = new JsonSerializer
                    {
                        TypeNameHandling = TypeNameHandling.None,
                        TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
                        MissingMemberHandling = MissingMemberHandling.Ignore
                    };

                    configuration = serializer.Deserialize<SharedReportNotificationModel>(reader)!;
                }
            }
        }
        catch (JsonReaderException)
        {
        }
        catch (Exception ex)
        {
            this.LogError("Program", ex, "Failed to read seen saved reports file.");
        }

        return configuration;
    }

    private static void Save(string filePath, object data)
    {
        string? directory = Path.GetDirectoryName(filePath);

        // GetDirectoryName returns null for a root path, and nothing is written then.
        if (directory == null)
        {
            return;
        }

        Directory.CreateDirectory(directory);

        var serializer = new JsonSerializer();

        // FileMode.Create truncates an existing file, so each save replaces the previous list
        // rather than adding to it.
        using (FileStream stream = File.Open(filePath, FileMode.Create, FileAccess.Write))
        using (var sw = new StreamWriter(stream))
        using (var writer = new JsonTextWriter(sw))
        {
            serializer.Serialize(writer, data);
        }
    }
}
