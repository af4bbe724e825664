/*
 * Moves a procedure's spoken text between localized bundles and an Excel workbook. Export walks
 * the procedure and writes three sheets, one row per voice ID with a column per locale. Import
 * reads the same sheets back into flat VoiceEntry records, one per ID and locale.
 * GetImportSpeechWarnings compares an imported file with the procedure by exporting the procedure
 * to bytes and re-importing it, so both sides go through the same reader. Export and import both
 * rely on the sheet and column names below.
 */
using MiniExcelLibs;
using MiniExcelLibs.OpenXml;
using Pelberia.Common.Procedures;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Pelberia.Common.VoiceGuidance
{
    public static class VoiceGuidanceImportExport
    {
        /// <summary>
        /// Export writes these names and import looks them up, so a renamed constant changes both
        /// sides together; files written under an older name would then import as missing sheets.
        /// </summary>
        private const string StepGuidanceSheetName = "Step guidance";
        private const string QuestionsSheetName = "Questions";
        private const string SoundFilesSheetName = "Sound files";

        /// <summary>
        /// Header captions in the first row; import finds the ID column by this caption and treats
        /// any other caption outside HardwiredColumns as a locale.
        /// </summary>
        private const string ColumnId = "ID";
        private const string ColumnTitle = "Title";

        /// <summary>
        /// Records which sheet an imported entry came from, so warnings can compare the procedure
        /// and the import sheet by sheet.
        /// </summary>
        public enum VoiceSheet
        {
            StepGuidance,
            Questions,
            SoundFiles
        }
        
        /// <summary>
        /// Overwrites any existing file at path. The freeze keeps the header row and the ID and
        /// Title columns in view while scrolling across locale columns.
        /// </summary>
        public static async Task ExportSpeech(string path, Procedure procedure, List<LocalizedBundle> languageBundles)
        {
            var sheets = ExportSheets(procedure, languageBundles);
            var config = new OpenXmlConfiguration
            {
                FreezeRowCount = 1,
                FreezeColumnCount = 2
            };
            await MiniExcel.SaveAsAsync(path, sheets, configuration: config, overwriteFile: true);
        }

        /// <summary>
        /// In-memory variant with the same sheets and freeze settings; GetImportSpeechWarnings
        /// feeds its bytes straight back into ImportSpeech.
        /// </summary>
        public static async Task<byte[]> ExportSpeech(Procedure procedure, List<LocalizedBundle> languageBundles)
        {
            var sheets = ExportSheets(procedure, languageBundles);
            var config = new OpenXmlConfiguration
            {
                FreezeRowCount = 1,
                FreezeColumnCount = 2
            };
            
            using MemoryStream memoryStream = new();
            await MiniExcel.SaveAsAsync(memoryStream, sheets, configuration: config);
            return memoryStream.ToArray();
        }

        public static async Task<List<string>> GetImportSpeechWarnings(List<VoiceEntry> voiceEntriesInFile, Procedure procedure, List<LocalizedBundle> languageBundles)
        {
            // Locales are compared as plain strings, so a locale column header must match the
            // bundle locale exactly to count as matching.
            var procedureLanguages = languageBundles.Select(bundle => bundle.LanguageData.Locale).ToList();
            var importLanguages = voiceEntriesInFile.Select(entry => entry.Locale).ToHashSet();

            var unmatchedImportLanguages = importLanguages.Except(procedureLanguages).ToList();
            var unmatchedProcedureLanguages = procedureLanguages.Except(importLanguages).ToList();
            var matchingLanguages = procedureLanguages.Intersect(importLanguages).ToHashSet();
            
            var warnings = new List<string>();

            if (unmatchedImportLanguages.Any())
            {
                warnings.Add($"The following languages are present in the import but not in the procedure: {string.Join(", ", unmatchedImportLanguages)}");
            }
            
            if (unmatchedProcedureLanguages.Any())
            {
                warnings.Add($"The following languages are present in the procedure but not in the import: {string.Join(", ", unmatchedProcedureLanguages)}");
            }

            // A failure in the export or re-import round trip is only logged; the language
            // warnings gathered above are still returned.
            try
            {
                var proceduresVoiceEntries = ImportSpeech(await ExportSpeech(procedure, languageBundles));

                bool proceduresHasStepGuidance = proceduresVoiceEntries.Any(entry => entry.Sheet == VoiceSheet.StepGuidance);
                bool importHasStepGuidance = voiceEntriesInFile.Any(entry => entry.Sheet == VoiceSheet.StepGuidance);
                bool proceduresHasQuestions = proceduresVoiceEntries.Any(entry => entry.Sheet == VoiceSheet.Questions);
                bool importHasQuestions = voiceEntriesInFile.Any(entry => entry.Sheet == VoiceSheet.Questions);
                bool proceduresHasSoundFiles = proceduresVoiceEntries.Any(entry => entry.Sheet == VoiceSheet.SoundFiles);
                bool importHasSoundFiles = voiceEntriesInFile.Any(entry => entry.Sheet == VoiceSheet.SoundFiles);

                // A sheet counts as matching when both sides have entries or both have none. Only
                // a sheet that is present in the procedure but absent from the import gets a
                // warning, and unmatched sheets are left out of the ID comparison so that a
                // missing sheet does not also show up as many unmatched IDs.
                var matchingSheets = new List<VoiceSheet>();
                if (proceduresHasStepGuidance == importHasStepGuidance) matchingSheets.Add(VoiceSheet.StepGuidance);
                if (proceduresHasQuestions == importHasQuestions) matchingSheets.Add(VoiceSheet.Questions);
                if (proceduresHasSoundFiles == importHasSoundFiles) matchingSheets.Add(VoiceSheet.SoundFiles);

                if (proceduresHasStepGuidance && !importHasStepGuidance)
                    warnings.Add("The imported file does not contain any step guidance.");
                if (proceduresHasQuestions && !importHasQuestions)
                    warnings.Add("The imported file does not contain any questions.");
                if (proceduresHasSoundFiles && !importHasSoundFiles)
                    warnings.Add("The imported file does not contain any sound files.");

                // Only locales and sheets present on both sides are compared, which keeps the ID
                // counts focused on real per-entry differences.
                var proceduresIds = proceduresVoiceEntries
                    .Where(entry => matchingLanguages.Contains(entry.Locale))
                    .Where(entry => matchingSheets.Contains(entry.Sheet))
                    .Select(entry => entry.VoiceId).ToList();

                var importIds = voiceEntriesInFile
                    .Where(entry => matchingLanguages.Contains(entry.Locale))
                    .Where(entry => matchingSheets.Contains(entry.Sheet))
                    .Select(entry => entry.VoiceId).ToList();

                // Except yields distinct values, so an ID repeated across several locales is
                // counted once. Example: procedure IDs {a, b, c} and import IDs {a, b, d} give one
                // unmatched import ID (d) and one unmatched procedure ID (c), and each produces
                // the singular message.
                var unmatchedImportIds = importIds.Except(proceduresIds).ToList();
                var unmatchedProcedureIds = proceduresIds.Except(importIds).ToList();
                
                switch (unmatchedImportIds.Count)
                {
                    case 0:
                        break;
                    case 1:
                        warnings.Add($"There is {unmatchedImportIds.Count} entry in the import that is not present in the procedure. This entry will not be added to the procedure.");
                        break;
                    default:
                        warnings.Add($"There are {unmatchedImportIds.Count} entries in the import that are not present in the procedure. These entries will not be added to the procedure.");
                        break;
                }

                switch (unmatchedProcedureIds.Count)
                {
                    case 0:
                        break;
                    case 1:
                        warnings.Add($"There is {unmatchedProcedureIds.Count} entry in the procedure that is not present in the import. This entry will be ignored.");
                        break;
                    default:
                        warnings.Add($"There are {unmatchedProcedureIds.Count} entries in the procedure that are not present in the import. These entries will be ignored.");
                        break;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }

            return warnings;
        }

        /// <summary>
        /// Builds each sheet as a list of rows, where every row maps a column name to its cell
        /// text, keyed by sheet name. Step guidance lists every step in group order and skips steps
        /// with no text in any language. Questions lists quiz operations from steps first, then
        /// from event configurations and grouped events. Sound files lists only sounds that are
        /// generated from text.
        /// </summary>
        private static Dictionary<string, object> ExportSheets(Procedure procedure, List<LocalizedBundle> languageBundles)
        {
            var stepGuidanceSheet = new List<Dictionary<string, string>>();
            foreach (StepGroup stepGroup in procedure.StepGroups ?? new List<StepGroup>())
            {
                foreach (Step step in stepGroup.Steps ?? new List<Step>())
                {
                    AddRow(stepGuidanceSheet, step.ID, step.UID, languageBundles, addEmptyRow: false);
                }
            }
            
            var questionsSheet = new List<Dictionary<string, string>>();
            foreach (StepGroup stepGroup in procedure.StepGroups ?? new List<StepGroup>())
            {
                foreach (Step step in stepGroup.Steps ?? new List<Step>())
                {
                    foreach (Operation operation in step.Operations ?? new List<Operation>())
                    {
                        AddQuestionOperation(questionsSheet, operation, languageBundles);
                    }
                }
            }

            // Top-level event configurations come before events taken from event groups, and their
            // quiz operations follow the step questions in the same sheet.
            var eventOperations = new List<EventConfiguration>().Concat(procedure.EventConfigurations ?? new List<EventConfiguration>());
            var freeEventOperations = procedure.EventGroups?.SelectMany(g => g.Events) ?? new List<EventConfiguration>();
            var allEventOperations = eventOperations.Concat(freeEventOperations).ToList();
            
            foreach (EventConfiguration ev in allEventOperations)
            {
                foreach(EventStep step in ev.Steps)
                {
                    foreach (Operation operation in step.Operations)
                    {
                        AddQuestionOperation(questionsSheet, operation, languageBundles);
                    }
                }
            }
            
            var soundFilesSheet = new List<Dictionary<string, string>>();
            foreach (AudioContentConfiguration audioContentConfiguration in procedure.Sounds)
            {
                if (audioContentConfiguration.GenerateFromText)
                {
                    AddRow(soundFilesSheet, audioContentConfiguration.FileName, audioContentConfiguration.UID, languageBundles);
                }
            }

            return new Dictionary<string, object>
            {
                [StepGuidanceSheetName] = stepGuidanceSheet,
                [QuestionsSheetName] = questionsSheet,
                [SoundFilesSheetName] = soundFilesSheet
            };
        }

        /// <summary>
        /// One imported cell: the voice ID from the ID column, the locale from the column header,
        /// and the cell text.
        /// </summary>
        public class VoiceEntry
        {
            public VoiceSheet Sheet { get; set; }
            public string Locale { get; set; }
            public string VoiceId { get; set; }
            public string Text { get; set; }
        }
        
        /// <summary>
        /// Reads each sheet on its own, so a missing or unreadable sheet only loses that sheet's
        /// entries.
        /// </summary>
        public static List<VoiceEntry> ImportSpeech(string path)
        {
            List<VoiceEntry> voiceEntries = new();
            ImportSheet(path, VoiceSheet.StepGuidance, StepGuidanceSheetName, voiceEntries);
            ImportSheet(path, VoiceSheet.Questions, QuestionsSheetName, voiceEntries);
            ImportSheet(path, VoiceSheet.SoundFiles, SoundFilesSheetName, voiceEntries);
            return voiceEntries;
        }
        
        public static List<VoiceEntry> ImportSpeech(byte[] byteArray)
        {
            List<VoiceEntry> voiceEntries = new();
            ImportSheet(byteArray, VoiceSheet.StepGuidance, StepGuidanceSheetName, voiceEntries);
            ImportSheet(byteArray, VoiceSheet.Questions, QuestionsSheetName, voiceEntries);
            ImportSheet(byteArray, VoiceSheet.SoundFiles, SoundFilesSheetName, voiceEntries);
            return voiceEntries;
        }
        
        /// <summary>
        /// The boolean passed to Query is false, so rows come back keyed by column letter and the
        /// header captions arrive as the first data row, which the row-list overload below
        /// interprets.
        /// </summary>
        private static void ImportSheet(string path, VoiceSheet sheet, string sheetName, List<VoiceEntry> voiceEntries)
        {
            try
            {
                ImportSheet(MiniExcel.Query(path, false, sheetName).Cast<IDictionary<string, object>>().ToList(), sheet, voiceEntries);
            }
            catch (System.Exception e)
            {
                // This might be expected if the sheet doesn't exist, which is valid (e.g. no questions)
                Debug.LogWarning(e);
            }
        }
        
        private static void ImportSheet(byte[] byteArray, VoiceSheet sheet, string sheetName, List<VoiceEntry> voiceEntries)
        {
            try
            {
                using MemoryStream memoryStream = new(byteArray);
                ImportSheet(memoryStream.Query(false, sheetName).Cast<IDictionary<string, object>>().ToList(), sheet, voiceEntries);
            }
            catch (System.Exception e)
            {
                // This might be expected if the sheet doesn't exist, which is valid (e.g. no questions)
                Debug.LogWarning(e);
            }
        }
        
        /// <summary>
        /// The first row is read as the header and maps each caption to its column letter: ID
        /// becomes idColumn, Title is ignored, and every other caption becomes a locale. A sheet
        /// without an ID caption yields nothing. Each later row adds one entry per locale column.
        /// </summary>
        private static void ImportSheet(List<IDictionary<string, object>> rows, VoiceSheet sheet, List<VoiceEntry> voiceEntries)
        {
            if (!rows.Any())
            {
                return;
            }

            string idColumn = "";
            Dictionary<string, string> langueColumns = new();
            foreach ((string key, object value) in rows[0])
            {
                string columnLetter = key;
                string columnName = value?.ToString() ?? "";
                if (columnName == ColumnId)
                {
                    idColumn = columnLetter;
                }
                else if (!HardwiredColumns.Contains(columnName))
                {
                    // If two columns share a caption, the later column wins and the earlier one is
                    // dropped.
                    langueColumns[columnName] = columnLetter;
                }
            }
            
            if (string.IsNullOrEmpty(idColumn))
            {
                return;
            }

            bool first = true;
            foreach (var row in rows)
            {
                if (first)
                {
                    first = false;
                    continue;
                }
                
                foreach ((string languageCode, string column) in langueColumns)
                {
                    // A column with an empty caption has no locale to assign, so its cells are
                    // skipped.
                    if (string.IsNullOrEmpty(languageCode))
                    {
                        continue;
                    }
                    string? voiceId = row[idColumn]?.ToString();
                    // A blank text cell is imported as an empty string rather than dropped, so the
                    // entry still counts for ID matching.
                    string? text = row[column]?.ToString() ?? "";
                    // Rows without an ID value, such as the spacer rows between question blocks,
                    // produce no entries.
                    if (voiceId == null)
                    {
                        continue;
                    }
                    voiceEntries.Add(new VoiceEntry
                    {
                        Sheet = sheet,
                        Locale = languageCode,
                        VoiceId = voiceId,
                        Text = text
                    });
                }
            }
        }
        
        /// <summary>
        /// Any operation that is not a quiz is ignored. A quiz writes a block made of its question
        /// row followed by an Answer n row and a Feedback n row for each answer, numbered from 1.
        /// An empty row is placed before every block except the first in the sheet.
        /// </summary>
        private static void AddQuestionOperation(List<Dictionary<string, string>> sheet, Operation operation, List<LocalizedBundle> languageBundles)
        {
            if (operation is not QuizOperation quizOperation)
                return;
            
            if (sheet.Count > 0)
                sheet.Add(new());
            
            // An empty DisplayText falls back to the caption "Question"; the caption is only a
            // label for readers, and import ignores it.
            string questionTitle = !string.IsNullOrEmpty(quizOperation.DisplayText) ? quizOperation.DisplayText : "Question";
            AddRow(sheet, questionTitle, quizOperation.QuestionID, languageBundles);
            
            for (int i = 0; i < quizOperation.Answers.Count; i++)
            {
                QuizAnswer answer = quizOperation.Answers[i];
                AddRow(sheet, $"Answer {i + 1}", answer.AnswerID, languageBundles);
                AddRow(sheet, $"Feedback {i + 1}", answer.FeedbackID, languageBundles);
            }
        }
        
        /// <summary>
        /// The ID cell stores the full uid, but bundle lookups use the ID with its prefix removed.
        /// A uid whose stripped form is null gets no row at all. With addEmptyRow false, a row is
        /// also skipped when no bundle has text for it.
        /// </summary>
        private static void AddRow(List<Dictionary<string, string>> sheet, string caption, string uid, List<LocalizedBundle> languageBundles, bool addEmptyRow = true)
        {
            string? voiceID = ProcedureIDSet.RemovePrefix(uid);
            if (voiceID == null)
            {
                return;
            }
            
            if (!addEmptyRow && IsEmptySpeech(uid, languageBundles))
                return;

            Dictionary<string, string> row = new() { { ColumnId, uid }, { ColumnTitle, caption } };
            foreach (var bundle in languageBundles)
            {
                string text = GetVoiceFromBundle(voiceID, bundle);
                // Each bundle adds one column named by its locale, in bundle order, which gives
                // the locale headers that import reads back.
                row.Add(bundle.LanguageData.Locale, text);
            }
            
            sheet.Add(row);
        }
        
        /// <summary>
        /// Returns true when the uid has no stripped voice ID, or when no bundle has non-empty text
        /// for it. The loop sets the flag as soon as any bundle has text, and the method returns
        /// its negation. Example: bundles with "Hello" and "" set the flag, so the result is false.
        /// </summary>
        public static bool IsEmptySpeech(string uid, List<LocalizedBundle> languageBundles)
        {
            string voiceID = ProcedureIDSet.RemovePrefix(uid);
            if (voiceID == null)
            {
                return true;
            }
            
            bool isEmpty = false;
            foreach (var bundle in languageBundles)
            {
                isEmpty |= !string.IsNullOrEmpty(GetVoiceFromBundle(voiceID, bundle));
            }

            return !isEmpty;
        }
        
        /// <summary>
        /// A missing key looks up as an empty string. Markup is stripped before the text is
        /// written, so exported cells hold only the spoken text.
        /// </summary>
        private static string GetVoiceFromBundle(string voiceId, LocalizedBundle bundle)
        {
            string text = bundle.SpeechDictionary?.GetValueOrDefault(voiceId, "");
            return ProcedureLanguageData.RemoveMarkupFromVoiceText(text);
        }
        
        /// <summary>
        /// Captions that are never read as locale columns.
        /// </summary>
        private static readonly List<string> HardwiredColumns = new()
        {
            ColumnId, ColumnTitle
        };
    }
}
