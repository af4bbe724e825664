/*
 * Gathers the baseball data services behind one object and turns video assets into editor clips
 * and edits. The constructor builds every sub-service around the shared data provider, adding
 * configuration, time zones and app state where a service needs them. It passes the assets service
 * on to the games and practice-session services. BuildCustomerClip takes its title, timings, media
 * id and sport event reference from the asset and one of its camera angles, and fills its event
 * data from BuildEventData. AddClipToEdit and CreateEdit store the results through the provider's
 * Editor. A nested serializer round-trips objects through JSON with embedded type names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reactive;
using System.Runtime.CompilerServices;
using System.Security;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using ReactiveUI;
using Splat;
using Pelberia.Api.Commands;
using Pelberia.Baseball.App;
using Pelberia.Baseball.Core;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.Services.DataProvider;
using Pelberia.Baseball.Core.Services.DataProvider.Reporting;
using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.DataPanel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Video.EditorApp;
using Pelberia.Client;
using Pelberia.Common;
using static Pelberia.Common.Extensions;
using Pelberia.Infrastructure.Logger;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Editor;
using LanvaLix.Sport;

namespace Pelberia.Baseball.Data.Service
{
	public sealed class SynergyDataService : IDataService, IManageClipEdits
	{
		private readonly Baseball.Data.Provider.IBaseballDataProvider _dataProvider;
		private readonly Pelberia.Baseball.Core.Services.IConfigurationProvider _configurationProvider;
		private readonly Pelberia.Baseball.Core.Services.ILocalizationService _localization;

		public SynergyDataService(
			ISynergyClient client,
			Baseball.Data.Provider.IBaseballDataProvider dataProvider,
			ITimeZonesProvider timeZonesProvider,
			IApplicationStateProvider appStateProvider,
			Pelberia.Baseball.Core.Services.IConfigurationProvider configuration,
			Pelberia.Baseball.Core.Services.ILocalizationService localization)
		{
			ArgumentNullException.ThrowIfNull(client);
			ArgumentNullException.ThrowIfNull(dataProvider);
			ArgumentNullException.ThrowIfNull(timeZonesProvider);
			ArgumentNullException.ThrowIfNull(appStateProvider);
			ArgumentNullException.ThrowIfNull(configuration);
			ArgumentNullException.ThrowIfNull(localization);

			_dataProvider = dataProvider;
			_configurationProvider = configuration;
			_localization = localization;

			// Assets must be created first because Games and PracticeSessions receive it; moving
			// this line below them would hand them null.
			Assets = new SynergyAssetsDataService(dataProvider, client, _configurationProvider, appStateProvider, timeZonesProvider);
			Reports = new PelberiaReportsDataService(dataProvider, client, _configurationProvider, timeZonesProvider, appStateProvider);
			Games = new SynergyGamesDataService(dataProvider, Assets, appStateProvider, timeZonesProvider, _configurationProvider);
			PracticeSessions = new PelberiaPracticeSessionsDataService(dataProvider, Assets, _configurationProvider, appStateProvider, timeZonesProvider);
			Players = new PelberiaPlayersDataService(dataProvider, _configurationProvider, timeZonesProvider);
			Historical = new SynergyHistoricalDataService(dataProvider);
			Sport = new PelberiaSportDataService(dataProvider, timeZonesProvider);
			Teams = new PelberiaTeamsDataService(dataProvider);
			Offline = new OfflineDataService(dataProvider);
			Logger = new LoggerDataService(dataProvider);
			Events = new PelberiaEventsDataService(dataProvider);
			PracticeSessionEvents = new PelberiaPracticeSessionEventsDataService(dataProvider);
			ColumnsConfiguration = new PelberiaColumnsConfigurationDataService(dataProvider);
			VelocityUnitsConfiguration = new PelberiaVelocityUnitsConfigurationDataService(dataProvider);
		}

		public IAssetsDataService Assets { get; }

		public IGamesDataService Games { get; }

		public IPracticeSessionsDataService PracticeSessions { get; }

		public IHistoricalDataService Historical { get; }

		public IPlayersDataService Players { get; }

		public IReportsDataService Reports { get; }

		public ISportDataService Sport { get; }

		public ITeamsDataService Teams { get; }

		public ILoggerDataService Logger { get; }

		public IOfflineDataService Offline { get; }

		public IEventsDataService Events { get; }

		public IPracticeSessionEventsDataService PracticeSessionEvents { get; }

		public IColumnsConfigurationDataService ColumnsConfiguration { get; }

		public IVelocityUnitsConfigurationDataService VelocityUnitsConfiguration { get; }

		public Task ClearCache()
		{
			// The casts work only because the constructor assigned these exact concrete types. All
			// three clears start at once, and WhenAll finishes when every one of them has,
			// faulting if any of them faults.
			var clearTasks = new[]
			{
				((PelberiaPlayersDataService)Players).ClearCache(),
				((PelberiaSportDataService)Sport).ClearCache(),
				((PelberiaTeamsDataService)Teams).ClearCache()
			};

			return Task.WhenAll(clearTasks);
		}

		public Task AddClipToEdit(CustomerClip customerClip, DocumentRef edit)
		{
			// Setting Edit before Create makes the stored clip point at this edit, replacing
			// whatever Edit the clip already carried.
			customerClip.Edit = edit;
			return _dataProvider.Editor.Create(customerClip);
		}

		public Dictionary<string, object> BuildEventData(VideoAsset asset, bool? isPitcher = null)
		{
			// Every pitch field starts as an empty string, so the returned dictionary always has
			// these keys, even when the parent is not a pitch or the at-bat result is not yet
			// known.
			var strikeoutResult = string.Empty;
			var bipResult = string.Empty;
			var nonBipResult = string.Empty;
			var hitTrajectory = string.Empty;
			var velocity = string.Empty;
			var scoreBefore = string.Empty;
			var pitchType = string.Empty;
			if (asset.Parent is IReadOnlyPitch)
			{
				velocity = (asset.Parent as IReadOnlyPitch).Speed.ToString();
				scoreBefore = (asset.Parent as IReadOnlyPitch).ScoreBefore.ToString();
				pitchType = _localization.Localize((asset.Parent as IReadOnlyPitch).PitchType, noneAsAll: false);

				// At-bat outcome fields are filled only for the last pitch of the at-bat; earlier
				// pitches leave them empty.
				if ((asset.Parent as IReadOnlyPitch).IsLastPitchInAtBat)
				{
					// A caller-supplied isPitcher is kept. Only when it is null is it read from
					// the current data filter through the Splat locator, and a null anywhere in
					// that chain yields false.
					isPitcher ??= Splat.Locator.Current.GetService<IDataFilterStateProvider>()?.CompleteFilter?.GetCurrentOrDefault()?.Item2?.MainPlayerFilter?.IsPitcher() ?? false;
					// A strikeout viewed from the pitcher side uses the pitcher-specific resource
					// text. For example, Strikeout with isPitcher false, or any other result,
					// falls through to the localized AtBatResult.
					strikeoutResult = ((asset.Parent as IReadOnlyPitch).AtBat.Result == AtBatResult.Strikeout) && (isPitcher == true) ? Pelberia.Baseball.Resources.Core.DataFilter.StrikeoutPitcher : _localization.Localize((asset.Parent as IReadOnlyPitch).AtBat.Result);

					// Only trajectories ordered after Unknown are localized; Unknown and anything
					// below it leave bipType empty.
					if ((asset.Parent as IReadOnlyPitch).AtBat.HitTrajectory > HitTrajectory.Unknown)
					{
						hitTrajectory = _localization.Localize((asset.Parent as IReadOnlyPitch).AtBat.HitTrajectory);
					}

					// The same result text goes to bipResult or nonBipResult depending on how the
					// result classifies; the other field stays empty.
					if ((asset.Parent as IReadOnlyPitch).AtBat.Result.IsBallInPlay())
					{
						bipResult = strikeoutResult;
					}

					if ((asset.Parent as IReadOnlyPitch).AtBat.Result.IsNonBallInPlay())
					{
						nonBipResult = strikeoutResult;
					}
				}
			}

			// Only at-bat video events produce data; for any other parent the pitch fields
			// computed above are discarded and an empty dictionary is returned.
			if (asset.Parent is IReadOnlyAtBatVideoEvent videoEvent)
			{
				return new Dictionary<string, object>
				{
					["pitcher"] = _localization.GetPlayerName(videoEvent.PitcherShift.Player),
					["hitter"] = _localization.GetPlayerName(videoEvent.BatterShift.Player),
					["inning"] = _localization.GetInningHalf(
						videoEvent.AtBat.InningHalf.Kind,
						videoEvent.AtBat.InningHalf.Inning.DisplayIndex),
					["runnersOnBase"] = videoEvent.StartRunnersOnBase.GetDescription(),
					["outs"] = videoEvent.OutsCountBefore.ToString(),
					["count"] = videoEvent.CountBefore.ToString(),
					["pitchResult"] = _localization.LocalizeResultDescription(videoEvent),
					["date"] = asset.Game.Date.ToString("d"),
					["pitchType"] = pitchType,
					["velocity"] = velocity,
					["veloType"] = _localization.MeasureVelocity.ToString(),
					["score"] = scoreBefore,
					["bipType"] = hitTrajectory,
					["bipResult"] = bipResult,
					["nonBiPResult"] = nonBipResult,
				};
			}

			return new Dictionary<string, object>();
		}

		/// <summary>
		/// Clamps milliseconds into the int range before conversion. For example, 3e9 becomes
		/// int.MaxValue, -5 becomes 0, and 1500.6 rounds to 1501 through Convert.ToInt32.
		/// </summary>
		private static int SafeConvertMilliseconds(double value)
		{
			return value > int.MaxValue ? int.MaxValue :
				   value < 0            ? 0 :
										  Convert.ToInt32(value);
		}

		public CustomerClip BuildCustomerClip(VideoAsset asset, string editId, string angleName, bool? isPitcher = null)
		{
			var desc = string.Empty;
			var title = string.Empty;

			// The title is set only for at-bat events; other parents keep an empty title.
			if (asset.Parent is IReadOnlyAtBatEvent atBatEvent)
			{
				var pitcherName = _localization.GetPlayerName(atBatEvent.PitcherShift.Player);
				var batterName = _localization.GetPlayerName(atBatEvent.BatterShift.Player);
				title = $"{pitcherName} {Abbreviations.VS} {batterName}";
			}

			if (asset.Parent is IDatabaseIdEvent atBatEvent1)
			{
				// This id becomes the Id of the clip's sport event reference below.
				desc = (string)atBatEvent1.Id;
			}

			// The chosen angle supplies the clip's timings and its media identifier, and it is
			// dereferenced without a null check.
			var angle = asset.AngleVideos.FirstOrFirstOrDefault(v => v.Angle.Name == angleName);

			// Start and end in ms come from the angle's start time and duration. For example, a
			// start of 1:30 with a duration of 0:20 gives StartIn 90000 and StartOut 110000.
			var startInMs = SafeConvertMilliseconds(angle.VideoStartTime.TotalMilliseconds);
			var endOutMs = SafeConvertMilliseconds((angle.VideoStartTime + angle.VideoDuration).TotalMilliseconds);

			// Any game that is not a Lesson practice session counts as a stadium session and gets
			// only the home team name as Comments. Lesson sessions get "away vs home".
			var isStadiumSession = !asset.Game.IsPracticeSessionOfType(PracticeSessionType.Lesson);
			var isCustomEvent = asset.Game.IsPracticeSessionOfType(PracticeSessionType.Custom);
			// Custom practice sessions get no sport event reference. Otherwise, the Type is
			// PitchEvent when the parent is a Pitch and "PickoffEvent" for anything else, and the
			// sport id is one of two fixed ids chosen by IsBaseball.
			var customerClip = new CustomerClip
			{
				Title = title,
				Comments = isStadiumSession
					? asset.Game.HomeTeam.Team.Name ?? ""
					: $"{asset.Game.AwayTeam.Team.Name} {Abbreviations.VSS} {asset.Game.HomeTeam.Team.Name}",
				EventData = BuildEventData(asset, isPitcher),
				Timings =
				{
					StartIn = startInMs,
					StartOut = endOutMs,
					TrimIn = 0,
					TrimOut = 0,
				},
				Event = isCustomEvent ?
					null :
					new SportEventRef
					{
						Id = desc,
						Sport = new DocumentRef { Id = _configurationProvider.IsBaseball ? "570aaedc46c5d11de0f8c0bd" : "5e1fac20b57e1521c892accb" },
						Type = asset.Parent is Pitch ? nameof(PitchEvent) : "PickoffEvent"
					},
				Game = ModelToDbRefConverter.CreateGameRef(asset.Game),
				MediaSources =
				[
					new MediaSource
					{
						// A missing StartAssetId becomes an empty media identifier rather than
						// null.
						MediaIdentifier = angle.StartAssetId ?? ""
					}
				],
				Edit = new DocumentRef
				{
					Id = editId
				}
			};

			return customerClip;
		}

		public CustomerEdit BuildCustomerEdit(string title)
		{
			// New edits start at order 0 as public edits, using the same IsBaseball choice of
			// sport id as BuildCustomerClip.
			return new CustomerEdit
			{
				Order = 0,
				Title = title,
				EditType = LanvaLix.Editor.EditType.PublicEdit,
				Sport = new DocumentRef { Id = _configurationProvider.IsBaseball ? "570aaedc46c5d11de0f8c0bd" : "5e1fac20b57e1521c892accb" },
			};
		}

		public async Task<string> CreateEdit(CustomerEdit customerEdit)
		{
			// The returned id is read from customerEdit only after Create completes, so it
			// reflects whatever the provider set on the object.
			await _dataProvider.Editor.Create(customerEdit);

			return customerEdit.Id;
		}

		/// <summary>
		/// Converts objects to and from JSON text with object type names embedded, so polymorphic
		/// values come back as their concrete types.
		/// </summary>
		public class DataProviderSerializer
		{
			private readonly DefaultSerializationBinder _serializationBinder;

			public DataProviderSerializer(DefaultSerializationBinder serializationBinder)
			{
				_serializationBinder = serializationBinder;
			}

			public string Serialize<T>(T obj)
			{
				string result = null;
				using (var ms = new MemoryStream())
				using (var sw = new StreamWriter(ms))
				using (JsonWriter jWriter = new JsonTextWriter(sw))
				{
					// TypeNameHandling.Objects writes a $type entry for every object, and Simple
					// keeps only the assembly name in it.
					var serializer = new JsonSerializer { TypeNameHandling = TypeNameHandling.Objects, TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple };
					serializer.Serialize(jWriter, obj);
					// Flushing pushes the buffered text into the memory stream before it is
					// rewound and read back; skipping it could return truncated or empty JSON.
					jWriter.Flush();

					ms.Position = 0;
					using (var sr = new StreamReader(ms))
					{
						result = sr.ReadToEnd();
					}
				}

				return result;
			}

			public T Deserialize<T>(string json)
			{
				var tData = default(T);
				var traceWriter = new MemoryTraceWriter
				{
					LevelFilter = TraceLevel.Warning
				};

				// The text is encoded as UTF-8 bytes and read back through a stream so that the
				// same JsonSerializer setup as Serialize can be used.
				using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
				using (var sw = new StreamReader(ms))
				using (JsonReader reader = new JsonTextReader(sw))
				{
					// These settings mirror Serialize so $type entries round-trip. The injected
					// binder resolves those type names, and unknown JSON members are ignored
					// rather than failing.
					var serializer = new JsonSerializer
					{
						TypeNameHandling = TypeNameHandling.Objects,
						TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
						TraceWriter = traceWriter,
						MissingMemberHandling = MissingMemberHandling.Ignore,
						SerializationBinder = _serializationBinder
					};
					// Custom converters handle entity ids, enums and reports during
					// deserialization.
					serializer.Converters.Add(new EntityIdJsonConverter());
					serializer.Converters.Add(new EnumSafeConverter());
					serializer.Converters.Add(new ReportJsonConverter());
					tData = serializer.Deserialize<T>(reader);
				}

				return tData;
			}
		}
	}
}
