/*
 * Immutable records carrying an edit sync outcome with media patterns, and edit ids flagged
 * unseen.
 */
using System.Collections.Generic;
using CsvHelper;
using CsvHelper.Configuration;

namespace Pelberia.Editor.Infrastructure.Services.Media.Local;

public record EditLevelSyncResult(bool HasFinished, bool HasFailed, string[] MediaPatterns);

public record UnseenChange(IReadOnlyCollection<string> EditIds, bool IsUnseen);
