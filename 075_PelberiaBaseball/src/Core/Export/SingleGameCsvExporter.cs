/*
 * Writes the pitch events of one game or practice session to a CSV file. The constructor computes
 * FileName once, from the game kind and, for practice sessions, the practice type. ExportToCsvFile
 * returns early when that name is blank. Otherwise it loads the events through GetEventsForExport
 * and passes them to the base WriteToCsv. Pick-off events are exported only when the display flag
 * given at construction is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelberia.Baseball.Configuration;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Data;
using Pelberia.Baseball.Data.DataExport;
using Pelberia.Baseball.Data.Service;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Video;
using Pelberia.Common.Services;
using Pelberia.Controls.Wrappers;

namespace Pelberia.Baseball.Core.Export;

public class SingleGameCsvExporter : GameCsvExporterBase {
   /// <summary>
   /// Required; the full constructor throws ArgumentNullException when it is null.
   /// </summary>
   private readonly Game _game;
   /// <summary>
   /// Read only by the event filter in GetEventsForExport.
   /// </summary>
   private readonly bool _displayPickOffAttempts;
   private readonly ILocalizationService _localizationService;

   public SingleGameCsvExporter() {
   }

   public SingleGameCsvExporter(IWindowWrapper window, IDataService dataService, Game game, bool displayPickOffAttempts,
      ICsvExportHelper csvExportHelper, IConfigurationProvider configurationProvider,
      INotificationService notificationService, ILocalizationService localizationService)
      : base(window, dataService, csvExportHelper, configurationProvider, notificationService) {
      _game = game ?? throw new ArgumentNullException(nameof(game));
      _displayPickOffAttempts = displayPickOffAttempts;
      _localizationService = localizationService;
      // Must run after _game and _localizationService are assigned, because SetFileName reads
      // both.
      SetFileName();
   }

   /// <summary>
   /// Practice sessions get a name built from their localized type: batting practice and bullpen
   /// share one builder and sim games use another. Any other practice type throws
   /// NotSupportedException, which escapes from the constructor. Non-practice games use
   /// GetGameExportFileName with the same Master values.
   /// </summary>
   void SetFileName() {


      if (_game is PracticeSession practiceSession) {
         string practiceTypeString = _localizationService.Localize(practiceSession.PracticeType);

         FileName = practiceSession.PracticeType switch {
            PracticeSessionType.BattingPractice or PracticeSessionType.Bullpen => practiceSession.GetBattingPracticeOrBullpenExportFileName(practiceTypeString),
            PracticeSessionType.SimGame => practiceSession.GetSimGameExportFileName(Master.At, Master.DH1, Master.DH2, practiceTypeString),
            _ => throw new NotSupportedException()
         };
      } else {
         FileName = _game.GetGameExportFileName(Master.At, Master.DH1, Master.DH2);
      }
   }

   public override async Task ExportToCsvFile(string csvFilePath) {
      // A blank name skips the export silently, and no file is written.
      if (string.IsNullOrWhiteSpace(FileName)) {
         return;
      }

      var events = await GetEventsForExport();

      // No stats are passed, and the export type is Events. The last argument is true only when
      // the game is not a practice session.
      await WriteToCsv(csvFilePath, events, null, MultiGameCsvExportType.Events, true,
         _game.AggregateRootType != AggregateRootType.PracticeSession);
   }

   /// <summary>
   /// Keeps non-pick-off pitch events always, and pick-off events only when the flag is on. With
   /// the flag off, a pitch is kept and a pick-off is dropped; with it on, both are kept. Events
   /// that are neither are always dropped. Each kept event must implement IDatabaseIdEvent, or the
   /// Cast throws.
   /// </summary>
   protected override Task<IEnumerable<Pelberia.Baseball.DataContracts.IEventEntity>?> GetEventsForExport() {
      //We need Pelberia.Baseball.DataContracts.PitchRaw and Pelberia.Baseball.DataContracts.AtBatEventRaw which we can't get from _game.Events, so we're pulling them from the database here.
      //We're filtering to only include data that would actualy make it in the csv too. 
      var eventIds = _game.Events.Where(
            e => e.AtBatEventType.IsPitchEvent() && !e.AtBatEventType.IsPickOffEvent() ||
                 _displayPickOffAttempts && e.AtBatEventType.IsPickOffEvent()).Cast<IDatabaseIdEvent>()
         .Select(e => e.Id.Id)
         .ToArray();

      if (!eventIds.IsEmpty()) {
         // The flag tells GetEventsByIds whether the ids belong to a practice session.
         return GetEventsByIds(eventIds, _game.AggregateRootType == AggregateRootType.PracticeSession);
      }

      // With no matching ids the result is null rather than an empty sequence, so WriteToCsv
      // receives null events.
      return Task.FromResult<IEnumerable<DataContracts.IEventEntity>?>(default);
   }
}
