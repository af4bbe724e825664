using Pelberia.Baseball.DataContracts.Baseball.Practice;
using Pelberia.Baseball.DataContracts.Assets;
using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.Data.Contracts.Export;
using LanvaLix;
using LanvaLix.Baseball;
using LanvaLix.Baseball.Consolidated.Source;
using LanvaLix.Sport;
using System.Collections.Generic;
using System.Linq;
using BatterInfo = Pelberia.Baseball.DataContracts.Source.BatterInfo;
using CatcherInfo = Pelberia.Baseball.DataContracts.Source.CatcherInfo;
using Challenge = Pelberia.Baseball.DataContracts.Source.Challenge;
using Contact = Pelberia.Baseball.DataContracts.Source.Contact;
using Count = Pelberia.Baseball.DataContracts.Source.Count;
using Defense = Pelberia.Baseball.DataContracts.Source.Defense;
using Interruption = Pelberia.Baseball.DataContracts.Source.Interruption;
using LineupEntry = Pelberia.Baseball.DataContracts.Source.LineupEntry;
using PickoffAttempt = Pelberia.Baseball.DataContracts.Source.PickoffAttempt;
using Pitch = Pelberia.Baseball.DataContracts.Source.Pitch;
using Position = LanvaLix.Baseball.Consolidated.Source.Position;
using FieldZone = LanvaLix.Baseball.Consolidated.Source.FieldZone;
using PitcherInfo = Pelberia.Baseball.DataContracts.Source.PitcherInfo;
using Runners = Pelberia.Baseball.DataContracts.Source.Runners;
using Touch = Pelberia.Baseball.DataContracts.Source.Touch;
using VideoAnalysisInfo = Pelberia.Baseball.DataContracts.Source.VideoAnalysisInfo;
using VideoGroup = Pelberia.Baseball.DataContracts.Source.VideoGroup;

namespace Pelberia.Baseball.DataContracts
{
    /// <summary>
    /// Represents the base entity for all events, including all the possible properties
    /// most of which will be null for any particular event.
    /// </summary>
    public abstract class EventEntityBase : IEventEntity
    {
        //
        // PROPERTIES
        //

        /// <summary>
        /// Indicates whether this is a live game being liveproduced or not.
        /// </summary>
        public bool Internal { get; set; }

        /// <summary>
        /// Gets or sets the ID (game_occurrence_guid).
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the unique ID that uniquely identifies this event throughout
        /// the SQl Server and Solr
        /// </summary>
        public uint Iid { get; set; }

        /// <summary>
        /// Gets or sets the practice session.
        /// </summary>
        public PracticeSession Session { get; set; }

        /// <summary>
        /// Gets the training workout group ID.
        /// </summary>
        public string TrainingWorkoutGroupId { get; set; }

        /// <summary>
        /// Gets or sets the datasource.
        /// </summary>
        public Datasource Datasource { get; set; }

        /// <summary>
        /// Gets or sets the owner of a document.
        /// </summary>
        /// <value>The owner.</value>
        public OwnerRef Owner { get; set; }

        /// <summary>
        /// Gets or sets a reference to the game it belongs to, which is the UUID and SOURCE/ASSET/_id
        /// </summary>
        /// <value>The game.</value>
        public GameRef Game { get; set; }

        /// <summary>
        /// The sport document ref, which is the moniker and SOURCE/ASSET/_id
        /// </summary>
        /// <value>The sport.</value>
        public DocumentRef Sport { get; set; }

        /// <summary>
        /// Gets or sets information about the batter during this event
        /// </summary>
        public LineupEntry Batter { get; set; }

        /// <summary>
        /// Gets or sets information about the batter during this event
        /// </summary>
        public BatterInfo BatterInfo { get; set; }

        /// <summary>
        /// Gets or sets information about the pitcher during this event.
        /// </summary>
        public PitcherInfo PitcherInfo { get; set; }

        /// <summary>
        /// Gets or sets information about the catcher during this event.
        /// </summary>
        public CatcherInfo CatcherInfo { get; set; }

        /// <summary>
        /// Gets or sets the pitch.
        /// </summary>
        public Pitch Pitch { get; set; }

        /// <summary>
        /// Gets or sets the pickoff attempt.
        /// </summary>
        public PickoffAttempt PickoffAttempt { get; set; }

        /// <summary>
        /// Gets or sets the touches.
        /// </summary>
        public List<Touch> Touches { get; set; }

        /// <summary>
        /// Gets or sets the defense.
        /// </summary>
        public Defense Defense { get; set; }

        /// <summary>
        /// Gets or sets the runners.
        /// </summary>
        public Runners Runners { get; set; }

        /// <summary>
        /// Gets or sets the type of the event.
        /// </summary>
        public EventType EventType { get; set; }

        /// <summary>
        /// Gets or sets the challenge result.
        /// </summary>
        public ChallengeResult ChallengeResult { get; set; }

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        public PlateAppearanceResult PlateAppearanceResult { get; set; }

        /// <summary>
        /// Gets or sets the contact - called endOfPitch.
        /// </summary>
        /// <value>The contact.</value>
        public Contact Contact { get; set; }

        /// <summary>
        /// Gets or sets the count.
        /// </summary>
        /// <value>The count.</value>
        public Count Count { get; set; }

        /// <summary>
        /// Gets or sets the video.
        /// </summary>
        /// <value>The video.</value>
        public VideoGroup VideoGroup { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [inning top].
        /// </summary>
        /// <value><c>true</c> if [inning top]; otherwise, <c>false</c>.</value>
        public bool InningTop { get; set; }

        /// <summary>
        /// Gets or sets the inning.
        /// </summary>
        /// <value>The inning.</value>
        public int Inning { get; set; }

        /// <summary>
        /// Gets or sets the inning plate appearance number how many plate appearances have there been in this inning.
        /// </summary>
        public int InningPlateAppearanceNumber { get; set; }

        /// <summary>
        /// Gets or sets the number of this pitch in the current plate appearance, 0 for non-pitches.
        /// </summary>
        public int PitchNumInPlateAppearance { get; set; }

        /// <summary>
        /// Gets or sets the outs.
        /// </summary>
        /// <value>The outs.</value>
        public int Outs { get; set; }

        /// <summary>
        /// Gets or sets the event type index.
        /// </summary>
        /// <value>The event type index.</value>
        public int EventTypeIndex { get; set; }

        /// <summary>
        /// Gets the home team score.
        /// </summary>
        public int HomeTeamScore { get; set; }

        /// <summary>
        /// Gets the visiting (away) team score.
        /// </summary>
        public int AwayTeamScore { get; set; }

        /// <summary>
        /// Gets or sets the event ID.
        /// </summary>
        public string EventId { get; set; }

        /// <summary>
        /// Gets or sets the challenge.
        /// </summary>
        public Challenge Challenge { get; set; }

        /// <summary>
        /// Gets or sets the interruption.
        /// </summary>
        public Interruption Interruption { get; set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="Event"/> is score.
        /// </summary>
        public bool Score { get; set; }

        /// <summary>
        /// Gets a value indicating whether this event is last event in its atbat.
        /// </summary>
        public bool LastEventInAtbat { get; set; }

        /// <summary>
        /// Gets or sets the event num in game. For events, this is the 1-based index of
        /// the event in the doc_game.events array. It is present here for consolidated query and UI convenience.
        /// </summary>
        public int EventNumInGame { get; set; }

        /// <summary>
        /// Gets or sets the index in atbat. This is the index of this event in the event array.
        /// </summary>
        public int IndexInPlateAppearance { get; set; }

        /// <summary>
        /// Gets or sets who was holding a runner on 1b at the time of this event.
        /// </summary>
        public HoldingRunner HoldingRunnerOn1B { get; set; }

        /// <summary>
        /// Gets or sets the event IID. This is used in gnomr to reference an event of this type.
        /// </summary>
        public uint EventIid { get; set; }

        /// <summary>
        /// Gets or sets the outs before this event occurred.
        /// </summary>
        public int EventPrevOuts { get; set; }

        /// <summary>
        /// Gets or sets the outs before this event occurred.
        /// </summary>
        public int PrevOuts { get; set; }

        /// <summary>
        /// The location based UTC (Combined Date & Time components) this event is entered into Pelberia or if updated its last updated date.
        /// </summary>
        public System.DateTime Utc { get; set; }

        // Denormalized Consolidated Fields
        // NOTE - whenever any of these fields are changed in the derived class's Event, 
        // the Event's PropogateEventFields() method must be updated accordingly.
        /// <summary>
        /// The lineup of the team defending at the time of this event. This field is present
        /// in consolidated phase. A dependent document couples with one of a parent document's arrays.
        /// </summary>
        public List<LineupEntry> EventLineup { get; set; }

        /// <summary>
        /// Gets a reference to the defending team at the time of this event, as a legacy 
        /// team muniker and a source asset document ID
        /// </summary>
        /// <value>The defensive t eam document ID.</value>
        public MonikerRef DefenseTeam { get; set; }

        /// <summary>
        /// Gets a reference to the offensive team at the time of this event, as a legacy 
        /// team muniker and a source asset document ID
        /// </summary>
        /// <value>The offensive team document ID.</value>
        public MonikerRef OffenseTeam { get; set; }

        /// <summary>
        /// Gets or sets the event description as oposed to side or concept event name.
        /// </summary>
        /// <value>The description.</value>
        public string EventDescription { get; set; }

        /// <summary>
        /// For legacy reasons, we are not removing the legacy_entity_* fields while we are still
        /// auto-generating them in the code. In the future we will remove them in consolidated migration. Until then,
        /// we must not mark them with JsonIgnore attr.
        /// </summary>
        public int LegacyEntityEventNumInGame { get; set; }

        /// <summary>
        /// Gets or sets the index in game. This index is the same as the event_num_in_game for most events unless there are
        /// multiple plate appearances (bat events) in the occurrence. Then, the number allocated for the events inside the batting events
        /// are the count of such events.
        /// </summary>
        public int LegacyEntityIndexInGame { get; set; }

        /// <summary>
        /// Gets or sets the extra result kind, if any.
        /// </summary>
        /// <value>The kind.</value>
        public AtbatType2 PlateAppearanceExtraResult { get; set; }

        /// <summary>
        /// Gets or sets the catcher.
        /// </summary>
        /// <value>The catcher.</value>
        public LineupEntry Catcher { get; set; }

        /// <summary>
        /// Gets or sets the RBI.
        /// </summary>
        /// <value>The RBI.</value>
        public int Rbi { get; set; }

        /// <summary>
        /// Gets or sets the flag.
        /// </summary>
        public bool? Flag { get; set; }

        /// <summary>
        /// Gets or sets the flag reason.
        /// </summary>
        public FlagReason FlagReason { get; set; }

        /// <summary>
        /// Gets or sets the notes.
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// Gets or sets the inning half plate appearance number.This is the index of the plateAppearance in its inning half, e.g. the number of atbats in
        /// the top or bottom of this inning.
        /// </summary>
        public int InningHalfPlateAppearanceNumber { get; set; }

        /// <summary>
        /// Gets or sets the result action. This is domain icon.
        /// </summary>
        public ActionType ActionResult { get; set; }

        /// <summary>
        /// Gets or sets the player in the subs event.
        /// </summary>
        public LineupEntry ActionPlayer { get; set; }

        /// <summary>
        /// Gets or sets the player to sub in the subs event.
        /// </summary>
        public LineupEntry ActionSubstitutedPlayer { get; set; }

        /// <summary>
        /// Gets or sets the event's pitch opponent entry field alignment.
        /// as classified by the event manager.
        /// </summary>
        public PitchInfieldAlignment PitchInfieldAlignment { get; set; }
        /// <summary>
        /// Gets or sets the event's pitch opponent entry field alignment.
        /// as classified by the event manager.
        /// </summary>
        public PitchOutfieldAlignment PitchOutfieldAlignment { get; set; }

        /// <summary>
        /// Gets or sets the event's pitch opponent entry field depth as
        /// classified by the event manager.
        /// </summary>
        public PitchInfieldDepth PitchInfieldDepth { get; set; }

        /// <summary>
        /// Gets or sets the event's pitch opponent entry field depth as
        /// classified by the event manager.
        /// </summary>
        public PitchOutfieldDepth PitchOutfieldDepth { get; set; }

        /// <summary>
        /// Gets or sets the video analysis info of the video clip on this event.
        /// </summary>
        /// <value>The video analysis info.</value>
        public VideoAnalysisInfo VideoAnalysis { get; set; }

        /// <summary>
        /// Gets or sets whether this event was created automatically by the system.
        /// </summary>
        public bool IsAutomaticallyCreated { get; set; }

        /// <summary>
        /// Gets or sets a flag indicating if the action is hidden.
        /// </summary>
        /// <value><c>true</c> if tc_server action should be hidden; otherwise, <c>false</c>.</value>
        public bool ActionIsHidden { get; set; }

        /// <summary>
        /// Gets or sets the source info, which is the original ETL location/timestamp of each event as well as the document.
        /// </summary>
        public Sport.SourceInfo SourceInfo { get; set; }

        /// <summary>
        /// Gets or sets external id of the event from MLBAM source (if applicable).
        /// </summary>
        /// <value>The external id mlbam.</value>
        public string ExternalIdMlbam { get; set; }

        /// <summary>
        /// Gets or sets the PitchCom entries of the away team.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> PitchComAwayTeam { get; set; }
        /// <summary>
        /// Gets or sets the PitchCom entries of the home team.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> PitchComHomeTeam { get; set; }
        
        /// <summary>
        /// This is a plain settable value. It is distinct from EventName and EventDescription, and
        /// none of these is derived from another here.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// This is a plain enum value with no default set here, so it takes the enum's zero member
        /// until assigned.
        /// </summary>
        public RunType RunType { get; set; }
        /// <summary>
        /// This is set independently of EventType and EventDescription.
        /// </summary>
        public string EventName { get; set; }
        /// <summary>
        /// This is a separate Count instance from the Count property. Nothing in this class keeps
        /// the two in step, so each must be set on its own.
        /// </summary>
        public Count EventCount { get; set; }
        /// <summary>
        /// This is set independently of Outs, PrevOuts and EventPrevOuts. This class derives none
        /// of them from the others.
        /// </summary>
        public int EventOuts { get; set; }
        /// <summary>
        /// This is a plain settable value. It is not computed from EventOuts here.
        /// </summary>
        public int LegacyEntityEventOuts { get; set; }
        /// <summary>
        /// This is separate from HomeTeamScore. Each is set on its own.
        /// </summary>
        public int EventHomeTeamScore { get; set; }
        /// <summary>
        /// This is separate from AwayTeamScore. Each is set on its own.
        /// </summary>
        public int EventAwayTeamScore { get; set; }
        /// <summary>
        /// This is separate from the Score flag. Each is set on its own.
        /// </summary>
        public bool EventScore { get; set; }
        /// <summary>
        /// This is a plain value with no link to InningPlateAppearanceNumber or
        /// InningHalfPlateAppearanceNumber within this class.
        /// </summary>
        public int GamePlateAppearanceNumber { get; set; }
        /// <summary>
        /// This takes the enum's zero member until it is assigned.
        /// </summary>
        public ThirdStrikeKind ThirdStrike { get; set; }
        /// <summary>
        /// This takes the enum's zero member until it is assigned.
        /// </summary>
        public HomeRunKind HomeRun { get; set; }
        /// <summary>
        /// This is nullable, so null means no site was recorded. That is different from the enum's
        /// default member, which a non-nullable property would report instead.
        /// </summary>
        public SynergySite? LastUpdateSite { get; set; }

        //
        // "Computed" elastic properties - used for UI lists
        //

        /// <summary>
        /// Gets the entity date.
        /// </summary>
        /// <value>The entity date.</value>
        public virtual string EntityDate => null;

        /// <summary>
        /// Gets the entity number.
        /// </summary>
        /// <value>The entity number.</value>
        public virtual string EntityNumber => null;

        /// <summary>
        /// Gets the entity owner team ID.
        /// </summary>
        /// <value>The team ID of the game owner if a game, otherwise the team ID of the Tesseract instance.</value>
        public string EntityOwnerTeamId => ExtendedExportData.Instance.GameOwnerTeamId ?? this.Owner?.Team?.Id;

        /// <summary>
        /// Gets the away team owner team ID.
        /// </summary>
        public string AwayTeamOwnerTeamId => ExtendedExportData.Instance.AwayTeamOwnerId;

        /// <summary>
        /// Gets the home team owner team ID.
        /// </summary>
        public string HomeTeamOwnerTeamId => ExtendedExportData.Instance.HomeTeamOwnerId;

        // <summary>
        // The Elastic computed pitcher first name.
        // </summary>
        public string PitcherNameFirst => this.Defense?.Lineup?.Pitcher?.NameFirst;

        // <summary>
        // The Elastic computed pitcher last name.
        // </summary>
        public string PitcherNameLast => this.Defense?.Lineup?.Pitcher?.NameLast;

        /// <summary>
        /// The Elastic computed pitcher's ID.
        /// </summary>
        public string PitcherId => this.Defense?.Lineup?.Pitcher?.Id;

        /// <summary>
        /// The computed pitcher ID's owner team ID.
        /// </summary>
        public string PitcherIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Defense?.Lineup?.Pitcher?.Id);

        /// <summary>
        /// The computed catcher ID's owner team ID.
        /// </summary>
        public string CatcherIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Catcher?.Id);

        /// <summary>
        /// The computed batter ID's owner team ID.
        /// </summary>
        public string BatterIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Batter?.Id);

        /// <summary>
        /// Elastic computed Batter's position, in case it needs to be displayed in the UI.
        /// </summary>
        public string BatterPosition => this.Batter != null && this.Batter.Position != Position.None ? this.Batter.Position.ToString() : null;


        /// <summary>
        /// The computed pitch result - used mainly for visualizations.
        /// </summary>
        public string PitchPitchResult
        {
            // The getter is computed on every read and is not cached, so it always reflects the
            // current Pitch.
            get
            {
                // None becomes null, so the output cannot tell it from a missing Pitch.
                // Listings and charts see the same null as when there is no Pitch at all, instead
                // of a placeholder enum name.
                if (this.Pitch == null || this.Pitch.PitchResult == LanvaLix.Baseball.Consolidated.Source.PitchResult.None)
                {
                    // Null is returned instead of an empty string, so consumers can treat a
                    // missing result the same way as the other computed fields.
                    return null;
                }

                // Only a real result reaches this point. The enum member name is used as the
                // string value, so renaming a PitchResult member changes the exported text.
                return this.Pitch.PitchResult.ToString();
            }
        }

        /// <summary>
        /// The computed contact type - used mainly for visualizations.
        /// </summary>
        public string ContactContactType
        {
            // The getter is computed on every read from the current Contact, so it stays in step
            // with later changes to that object.
            get
            {
                // None and Unknown are both treated as "no contact type", the same as a
                // missing Contact, so neither placeholder name appears in visualizations.
                if (this.Contact != null && this.Contact.ContactType != LanvaLix.Baseball.Trajectory.None && this.Contact.ContactType != LanvaLix.Baseball.Trajectory.Unknown)
                {
                    // The exported value is the Trajectory member name, so renaming a member
                    // changes the stored string.
                    return this.Contact.ContactType.ToString();
                }

                // Null covers three cases: no Contact, None and Unknown.
                return null;
            }
        }

        /// <summary>
        /// The Elastic computed contact impact - used mainly for visualizations.
        /// </summary>
        public string ContactContactImpact => this.Contact != null && this.Contact.ContactImpact != HardSoft.None ? this.Contact.ContactImpact.ToString() : null;

        /// <summary>
        /// The computed field_zone of first touch - used mainly for visualizations.
        /// </summary>
        public string ContactFieldZone => this.Contact != null && this.Contact.FieldZone != FieldZone.Unknown ? this.Contact.FieldZone.ToString() : null;

        /// <summary>
        /// The computed firstname of the first fielder in the fielding sequence - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder1NameFirst => this.Touches?.Count >= 1 ? this.Touches[0].Fielder?.NameFirst : null;
        /// <summary>
        /// The computed lastname of the first fielder in the fielding sequence - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder1NameLast => this.Touches?.Count >= 1 ? this.Touches[0].Fielder?.NameLast : null;
        /// <summary>
        /// The computed player_id of the first fielder in the fielding sequence - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder1FielderId => this.Touches?.Count >= 1 ? this.Touches[0].Fielder?.Id : null;
        /// <summary>
        /// The computed owner_team_id, based on FielderTouchOrder1FielderId - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder1FielderIdOwnerTeamId => this.Touches?.Count >= 1 ? ExtendedExportData.Instance.GetOwnerTeamId(this.Touches[0].Fielder?.Id) : null;
        /// <summary>
        /// The computed position of the first fielder in the fielding sequence - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder1Position => this.Touches?.Count >= 1 ? this.Touches[0].Fielder?.Position.ToString() : null;
    
        /// <summary>
        /// The computed firstname of the second fielder in the fielding sequence - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder2NameFirst => this.Touches?.Count >= 2 ? this.Touches[1].Fielder?.NameFirst : null;
        /// <summary>
        /// The computed lastname of the second fielder in the fielding sequence - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder2NameLast => this.Touches?.Count >= 2 ? this.Touches[1].Fielder?.NameLast : null;
        /// <summary>
        /// The computed player_id of the second fielder in the fielding sequence - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder2FielderId => this.Touches?.Count >= 2 ? this.Touches[1].Fielder?.Id : null;
        /// <summary>
        /// The computed owner_team_id, based on FielderTouchOrder2FielderId - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder2FielderIdOwnerTeamId => this.Touches?.Count >= 2 ? ExtendedExportData.Instance.GetOwnerTeamId(this.Touches[1].Fielder?.Id) : null;
        /// <summary>
        /// The computed position of the second fielder in the fielding sequence - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder2Position => this.Touches?.Count >= 2 ? this.Touches[1].Fielder?.Position.ToString() : null;

        /// <summary>
        /// The computed firstname of the third fielder in the fielding sequence - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder3NameFirst => this.Touches?.Count >= 3 ? this.Touches[2].Fielder?.NameFirst : null;
        /// <summary>
        /// The computed lastname of the third fielder in the fielding sequence - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder3NameLast => this.Touches?.Count >= 3 ? this.Touches[2].Fielder?.NameLast : null;
        /// <summary>
        /// The computed player_id of the third fielder in the fielding sequence - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder3FielderId => this.Touches?.Count >= 3 ? this.Touches[2].Fielder?.Id : null;
        /// <summary>
        /// The computed owner_team_id, based on FielderTouchOrder3FielderId - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder3FielderIdOwnerTeamId => this.Touches?.Count >= 3 ? ExtendedExportData.Instance.GetOwnerTeamId(this.Touches[2].Fielder?.Id) : null;
        /// <summary>
        /// The computed position of the third fielder in the fielding sequence - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder3Position => this.Touches?.Count >= 3 ? this.Touches[2].Fielder?.Position.ToString() : null;

        /// <summary>
        /// The computed firstname of the fourth fielder in the fielding sequence - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder4NameFirst => this.Touches?.Count >= 4 ? this.Touches[3].Fielder?.NameFirst : null;
        /// <summary>
        /// The computed lastname of the fourth fielder in the fielding sequence - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder4NameLast => this.Touches?.Count >= 4 ? this.Touches[3].Fielder?.NameLast : null;
        /// <summary>
        /// The computed player_id of the fourth fielder in the fielding sequence - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder4FielderId => this.Touches?.Count >= 4 ? this.Touches[3].Fielder?.Id : null;
        /// <summary>
        /// The computed owner_team_id, based on FielderTouchOrder4FielderId - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder4FielderIdOwnerTeamId => this.Touches?.Count >= 4 ? ExtendedExportData.Instance.GetOwnerTeamId(this.Touches[3].Fielder?.Id) : null;
        /// <summary>
        /// The computed position of the fourth fielder in the fielding sequence - used mainly for visualizations.
        /// </summary>
        public string FielderTouchOrder4Position => this.Touches?.Count >= 4 ? this.Touches[3].Fielder?.Position.ToString() : null;

        /// <summary>
        /// The computed Pitcher's owner_team_id - used mainly for visualizations.
        /// </summary>
        public string DefensePitcherPlayerIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Defense?.Lineup?.Pitcher?.Id);

        /// <summary>
        /// The computed Catcher's owner_team_id - used mainly for visualizations.
        /// </summary>
        public string DefenseCatcherPlayerIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Defense?.Lineup?.Catcher?.Id);

        /// <summary>
        /// The computed First baseman's owner_team_id - used mainly for visualizations.
        /// </summary>
        public string DefenseFirstBasePlayerIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Defense?.Lineup?.FirstBase?.Id);

        /// <summary>
        /// The computed second baseman's owner_team_id - used mainly for visualizations.
        /// </summary>
        public string DefenseSecondBasePlayerIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Defense?.Lineup?.SecondBase?.Id);

        /// <summary>
        /// The computed third baseman's owner_team_id - used mainly for visualizations.
        /// </summary>
        public string DefenseThirdBasePlayerIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Defense?.Lineup?.ThirdBase?.Id);

        /// <summary>
        /// The computed short stop's owner_team_id - used mainly for visualizations.
        /// </summary>
        public string DefenseShortStopPlayerIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Defense?.Lineup?.ShortStop?.Id);

        /// <summary>
        /// The computed left fielder's owner_team_id - used mainly for visualizations.
        /// </summary>
        public string DefenseLeftFieldPlayerIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Defense?.Lineup?.LeftField?.Id);

        /// <summary>
        /// The computed center fielder's owner_team_id - used mainly for visualizations.
        /// </summary>
        public string DefenseCenterFieldPlayerIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Defense?.Lineup?.CenterField?.Id);

        /// <summary>
        /// The computed right fielder's owner_team_id - used mainly for visualizations.
        /// </summary>
        public string DefenseRightFieldPlayerIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Defense?.Lineup?.RightField?.Id);

        /// <summary>
        /// The computed At-bat Batter's (BR) firstname - used mainly for visualizations.
        /// </summary>
        public string RunnerAtBatNameFirst => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.AtBat)?.Player?.NameFirst;
        /// <summary>
        /// The computed At-bat Batter's (BR) lastname - used mainly for visualizations.
        /// </summary>
        public string RunnerAtBatNameLast => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.AtBat)?.Player?.NameLast;
        /// <summary>
        /// The computed At-bat Batter's (BR) player_id - used mainly for visualizations.
        /// </summary>
        public string RunnerAtBatPlayerId => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.AtBat)?.Player?.Id;
        /// <summary>
        /// The computed At-bat Batter's (BR) player_id's owner_team_id - used mainly for visualizations.
        /// </summary>
        public string RunnerAtBatPlayerIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.AtBat)?.Player?.Id);
        /// <summary>
        /// The computed At-bat Batter's (BR) start location - used mainly for visualizations.
        /// </summary>
        public string RunnerAtBatLocationStart => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.AtBat)?.LocationStart.ToString();

        /// <summary>
        /// The computed At-bat Batter's (BR) end location - used mainly for visualizations.
        /// </summary>
        public string RunnerAtBatLocationEnd => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.AtBat)?.LocationEnd.ToString();

        /// <summary>
        /// The computed At-bat Batter's (BR) how he moved to his end location - used mainly for visualizations.
        /// </summary>
        public string RunnerAtBatHow => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.AtBat)?.LegacyEvent.ToString();

        /// <summary>
        /// The computed At-bat Batter's (BR) run kind - used mainly for visualizations.
        /// </summary>
        public string RunnerAtBatRunKind => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.AtBat)?.RunKind.ToString();

        /// <summary>
        /// The computed first base runner's (B1) firstname - used mainly for visualizations.
        /// </summary>
        public string RunnerOnFirstNameFirst => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.First)?.Player?.NameFirst;
        /// <summary>
        /// The computed first base runner's (B1) lastname - used mainly for visualizations.
        /// </summary>
        public string RunnerOnFirstNameLast => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.First)?.Player?.NameLast;
        /// <summary>
        /// The computed first base runner's (B1) player_id - used mainly for visualizations.
        /// </summary>
        public string RunnerOnFirstPlayerId => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.First)?.Player?.Id;
        /// <summary>
        /// The computed first base runner's (B1) player_id's owner_team_id - used mainly for visualizations.
        /// </summary>
        public string RunnerOnFirstPlayerIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.First)?.Player?.Id);
        /// <summary>
        /// The computed first base runner's (B1) start location - used mainly for visualizations.
        /// </summary>
        public string RunnerOnFirstLocationStart => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.First)?.LocationStart.ToString();
        /// <summary>
        /// The computed first base runner's (B1) end location - used mainly for visualizations.
        /// </summary>
        public string RunnerOnFirstLocationEnd => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.First)?.LocationEnd.ToString();
        /// <summary>
        /// The computed first base runner's (B1) how he moved to his end location - used mainly for visualizations.
        /// </summary>
        public string RunnerOnFirstHow => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.First)?.LegacyEvent.ToString();
        /// <summary>
        /// The computed first base runner's (B1) run kind - used mainly for visualizations.
        /// </summary>
        public string RunnerOnFirstRunKind => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.First)?.RunKind.ToString();

        /// <summary>
        /// The computed second base runner's (B2) firstname - used mainly for visualizations.
        /// </summary>
        public string RunnerOnSecondNameFirst => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.Second)?.Player?.NameFirst;
        /// <summary>
        /// The computed second base runner's (B2) lastname - used mainly for visualizations.
        /// </summary>
        public string RunnerOnSecondNameLast => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.Second)?.Player?.NameLast;
        /// <summary>
        /// The computed second base runner's (B2) player_id - used mainly for visualizations.
        /// </summary>
        public string RunnerOnSecondPlayerId => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.Second)?.Player?.Id;
        /// <summary>
        /// The computed second base runner's (B2) player_id's owner_team_id - used mainly for visualizations.
        /// </summary>
        public string RunnerOnSecondPlayerIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.Second)?.Player?.Id);
        /// <summary>
        /// The computed second base runner's (B2) start location - used mainly for visualizations.
        /// </summary>
        public string RunnerOnSecondLocationStart => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.Second)?.LocationStart.ToString();

        /// <summary>
        /// The computed second base runner's (B2) end location - used mainly for visualizations.
        /// </summary>
        public string RunnerOnSecondLocationEnd => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.Second)?.LocationEnd.ToString();
        /// <summary>
        /// The computed second base runner's (B2) how? - used mainly for visualizations.
        /// </summary>
        public string RunnerOnSecondHow => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.Second)?.LegacyEvent.ToString();
        /// <summary>
        /// The computed second base runner's (B2) run kind - used mainly for visualizations.
        /// </summary>
        public string RunnerOnSecondRunKind => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.Second)?.RunKind.ToString();
        
        /// <summary>
        /// The computed third base runner's (B3) firstname - used mainly for visualizations.
        /// </summary>
        public string RunnerOnThirdNameFirst => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.Third)?.Player?.NameFirst;
        /// <summary>
        /// The computed third base runner's (B3) lastname - used mainly for visualizations.
        /// </summary>
        public string RunnerOnThirdNameLast => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.Third)?.Player?.NameLast;
        /// <summary>
        /// The computed third base runner's (B3) player_id - used mainly for visualizations.
        /// </summary>
        public string RunnerOnThirdPlayerId => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.Third)?.Player?.Id;
        /// <summary>
        /// The computed third base runner's (B3) player_id's owner_team_id - used mainly for visualizations.
        /// </summary>
        public string RunnerOnThirdPlayerIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.Third)?.Player?.Id);
        /// <summary>
        /// The computed third base runner's (B3) start location - used mainly for visualizations.
        /// </summary>
        public string RunnerOnThirdLocationStart => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.Third)?.LocationStart.ToString();

        /// <summary>
        /// The computed third base runner's (B3) end location - used mainly for visualizations.
        /// </summary>
        public string RunnerOnThirdLocationEnd => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.Third)?.LocationEnd.ToString();
        /// <summary>
        /// The computed third base runner's (B3) how? - used mainly for visualizations.
        /// </summary>
        public string RunnerOnThirdHow => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.Third)?.LegacyEvent.ToString();
        /// <summary>
        /// The computed third base runner's (B3) run kind - used mainly for visualizations.
        /// </summary>
        public string RunnerOnThirdRunKind => this.Runners?.AllMovements?.FirstOrDefault(r => r.LocationStart == RunnerLocation.Third)?.RunKind.ToString();
        
        /// <summary>
        /// Gets a lookup value for the player's team on 1b at the start of the play.
        /// </summary>
        public string StartRunnerOn1BPlayerIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Runners?.RunnerConfigurationStart?.RunnerOn1b?.Id);

        /// <summary>
        /// Gets a lookup value for the player's team on 2b at the start of the play.
        /// </summary>
        public string StartRunnerOn2BPlayerIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Runners?.RunnerConfigurationStart?.RunnerOn2b?.Id);

        /// <summary>
        /// Gets a lookup value for the player's team on 3b at the start of the play.
        /// </summary>
        public string StartRunnerOn3BPlayerIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Runners?.RunnerConfigurationStart?.RunnerOn3b?.Id);

        /// <summary>
        /// Gets a lookup value for the player's team on 1b at the end of the play.
        /// </summary>
        public string EndRunnerOn1BPlayerIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Runners?.RunnerConfigurationEnd?.RunnerOn1b?.Id);

        /// <summary>
        /// Gets a lookup value for the player's team on 2b at the end of the play.
        /// </summary>
        public string EndRunnerOn2BPlayerIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Runners?.RunnerConfigurationEnd?.RunnerOn2b?.Id);

        /// <summary>
        /// Gets a lookup value for the player's team on 3b at the end of the play.
        /// </summary>
        public string EndRunnerOn3BPlayerIdOwnerTeamId => ExtendedExportData.Instance.GetOwnerTeamId(this.Runners?.RunnerConfigurationEnd?.RunnerOn3b?.Id);

        /// <summary>
        /// The computed pickoff attempt from player's firstname - used mainly for visualizations.
        /// </summary>
        public string PickOffAttemptFromFielderNameFirst => EventType == EventType.Pickoff && Touches?.Count >= 1 ? Touches[0].Fielder?.NameFirst : null;
        /// <summary>
        /// The computed pickoff attempt from player's lastname- used mainly for visualizations.
        /// </summary>
        public string PickOffAttemptFromFielderNameLast => EventType == EventType.Pickoff && Touches?.Count >= 1 ? Touches[0].Fielder?.NameLast : null;
        /// <summary>
        /// The computed pickoff attempt from player's player_id - used mainly for visualizations.
        /// </summary>
        public string PickOffAttemptFromFielderPlayerId => EventType == EventType.Pickoff && Touches?.Count >= 1 ? Touches[0].Fielder?.Id : null;
        /// <summary>
        /// The computed pickoff attempt from player's player_id's owner_team_id - used mainly for visualizations.
        /// </summary>
        public string PickOffAttemptFromFielderPlayerIdOwnerTeamId => EventType == EventType.Pickoff && Touches?.Count >= 1 ? ExtendedExportData.Instance.GetOwnerTeamId(this.Touches[0].Fielder?.Id) : null;
        /// <summary>
        /// The computed pickoff attempt from player's position  - used mainly for visualizations.
        /// </summary>
        public string PickOffAttemptFromFielderPosition => EventType == EventType.Pickoff && Touches?.Count >= 1 ? Touches[0].Fielder?.Position.ToString() : null;

        /// <summary>
        /// The computed pickoff attempt to player's firstname - used mainly for visualizations.
        /// </summary>
        public string PickOffAttemptToFielderNameFirst => EventType == EventType.Pickoff && Touches?.Count >= 2 ? Touches[1].Fielder?.NameFirst : null;
        /// <summary>
        /// The computed pickoff attempt to player's lastname- used mainly for visualizations.
        /// </summary>
        public string PickOffAttemptToFielderNameLast => EventType == EventType.Pickoff && Touches?.Count >= 2 ? Touches[1].Fielder?.NameLast : null;
        /// <summary>
        /// The computed pickoff attempt to player's player_id - used mainly for visualizations.
        /// </summary>
        public string PickOffAttemptToFielderPlayerId => EventType == EventType.Pickoff && Touches?.Count >= 2 ? Touches[1].Fielder?.Id : null;
        /// <summary>
        /// The computed pickoff attempt to player's player_id's owner_team_id - used mainly for visualizations.
        /// </summary>
        public string PickOffAttemptToFielderPlayerIdOwnerTeamId => EventType == EventType.Pickoff && Touches?.Count >= 2 ? ExtendedExportData.Instance.GetOwnerTeamId(this.Touches[1].Fielder?.Id) : null;
        /// <summary>
        /// The computed pickoff attempt to player's position  - used mainly for visualizations.
        /// </summary>
        public string PickOffAttemptToFielderPosition => EventType == EventType.Pickoff && Touches?.Count >= 2 ? Touches[1].Fielder?.Position.ToString() : null;

        /// <summary>
        /// The computed pickoff attempt to location - used mainly for visualizations.
        /// </summary>
        public string PickoffAttemptToLocation => this.EventType == EventType.Pickoff && PickoffAttempt != null && PickoffAttempt.ToLocation != RunnerLocation.AtBat ? PickoffAttempt.ToLocation.ToString() : null;

        /// <summary>
        /// Gets the result of the pick off attempt.
        /// </summary>
        /// <value>
        /// The result of the pick off attempt.
        /// </value>
        public string PickoffAttemptResult => this.EventType == EventType.Pickoff && PickoffAttempt != null && PickoffAttempt.Event != PickoffType.None ? PickoffAttempt.Event.ToString() : null;

        /// <summary>
        /// Gets the video camera angle Broadcast asset ID of the moniker video asset at the beginning of the timespan.
        /// </summary>
        /// <value>The video camera angle broadcast start asset ID.</value>
        public string VideoCameraAngleBroadcastStartAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Broadcast)?.FirstOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle Broadcast timespan starts.
        /// </summary>
        /// <value>The position of the video camera angle Broadcast start.</value>
        public System.TimeSpan? VideoCameraAngleBroadcastPositionStart => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Broadcast)?.FirstOrDefault()?.PositionStart;

        /// <summary>
        /// Gets the video camera angle Broadcast asset ID of the moniker video asset at the end of the timespan.
        /// </summary>
        /// <value>The video camera angle broadcast end asset ID.</value>
        public string VideoCameraAngleBroadcastEndAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Broadcast)?.LastOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle Broadcast timespan ends.
        /// </summary>
        /// <value>The position of the video camera angle Broadcast end.</value>
        public System.TimeSpan? VideoCameraAngleBroadcastPositionEnd => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Broadcast)?.LastOrDefault()?.PositionEnd;

        /// <summary>
        /// Gets the video camera angle Broadcast Standard Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle broadcast standard URL.</value>
        public string VideoCameraAngleBroadcastStandard => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.Broadcast, EventAssetType.Standard);

        /// <summary>
        /// Gets the video camera angle Broadcast Extended Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle broadcast extended URL.</value>
        public string VideoCameraAngleBroadcastExtended => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.Broadcast, EventAssetType.Extended);

        /// <summary>
        /// Gets the video camera angle OtherBroadcast asset ID of the moniker video asset at the beginning of the timespan.
        /// </summary>
        /// <value>The video camera angle other broadcast start asset ID.</value>
        public string VideoCameraAngleOtherBroadcastStartAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.OtherBroadcast)?.FirstOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle OtherBroadcast timespan starts.
        /// </summary>
        /// <value>The position of the video camera angle OtherBroadcast start.</value>
        public System.TimeSpan? VideoCameraAngleOtherBroadcastPositionStart => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.OtherBroadcast)?.FirstOrDefault()?.PositionStart;

        /// <summary>
        /// Gets the video camera angle OtherBroadcast asset ID of the moniker video asset at the end of the timespan.
        /// </summary>
        /// <value>The video camera angle other broadcast end asset ID.</value>
        public string VideoCameraAngleOtherBroadcastEndAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.OtherBroadcast)?.LastOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle OtherBroadcast timespan ends.
        /// </summary>
        /// <value>The position of the video camera angle OtherBroadcast end.</value>
        public System.TimeSpan? VideoCameraAngleOtherBroadcastPositionEnd => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.OtherBroadcast)?.LastOrDefault()?.PositionEnd;

        /// <summary>
        /// Gets the video camera angle OtherBroadcast Standard Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle other broadcast standard URL.</value>
        public string VideoCameraAngleOtherBroadcastStandard => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.OtherBroadcast, EventAssetType.Standard);

        /// <summary>
        /// Gets the video camera angle OtherBroadcast Extended Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle other broadcast extended URL.</value>
        public string VideoCameraAngleOtherBroadcastExtended => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.OtherBroadcast, EventAssetType.Extended);

        /// <summary>
        /// Gets the video camera angle CF asset ID of the moniker video asset at the beginning of the timespan.
        /// </summary>
        /// <value>The video camera angle CF start asset ID.</value>
        public string VideoCameraAngleCFStartAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.CF)?.FirstOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle CF timespan starts.
        /// </summary>
        /// <value>The position of the video camera angle CF start.</value>
        public System.TimeSpan? VideoCameraAngleCFPositionStart => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.CF)?.FirstOrDefault()?.PositionStart;

        /// <summary>
        /// Gets the video camera angle CF asset ID of the moniker video asset at the end of the timespan.
        /// </summary>
        /// <value>The video camera angle cf end asset ID.</value>
        public string VideoCameraAngleCFEndAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.CF)?.LastOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle CF timespan ends.
        /// </summary>
        /// <value>The position of the video camera angle CF end.</value>
        public System.TimeSpan? VideoCameraAngleCFPositionEnd => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.CF)?.LastOrDefault()?.PositionEnd;

        /// <summary>
        /// Gets the video camera angle CF Standard Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle cf standard URL.</value>
        public string VideoCameraAngleCFStandard => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.CF, EventAssetType.Standard);

        /// <summary>
        /// Gets the video camera angle CF Extended Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle cf extended URL.</value>
        public string VideoCameraAngleCFExtended => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.CF, EventAssetType.Extended);

        /// <summary>
        /// Gets the video camera angle LHPOpen asset ID of the moniker video asset at the beginning of the timespan.
        /// </summary>
        /// <value>The video camera angle lhpopen start asset ID.</value>
        public string VideoCameraAngleLHPOpenStartAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.LHPOpen)?.FirstOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle LHPOpen timespan starts.
        /// </summary>
        /// <value>The position of the video camera angle LHPOpen start.</value>
        public System.TimeSpan? VideoCameraAngleLHPOpenPositionStart => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.LHPOpen)?.FirstOrDefault()?.PositionStart;

        /// <summary>
        /// Gets the video camera angle LHPOpen asset ID of the moniker video asset at the end of the timespan.
        /// </summary>
        /// <value>The video camera angle lhpopen end asset ID.</value>
        public string VideoCameraAngleLHPOpenEndAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.LHPOpen)?.LastOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle LHPOpen timespan ends.
        /// </summary>
        /// <value>The position of the video camera angle LHPOpen end.</value>
        public System.TimeSpan? VideoCameraAngleLHPOpenPositionEnd => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.LHPOpen)?.LastOrDefault()?.PositionEnd;

        /// <summary>
        /// Gets the video camera angle LHPOpen Standard Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle lhpopen standard URL.</value>
        public string VideoCameraAngleLHPOpenStandard => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.LHPOpen, EventAssetType.Standard);

        /// <summary>
        /// Gets the video camera angle LHPOpen Extended Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle lhpopen extended URL.</value>
        public string VideoCameraAngleLHPOpenExtended => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.LHPOpen, EventAssetType.Extended);

        /// <summary>
        /// Gets the video camera angle RHHOpen asset ID of the moniker video asset at the beginning of the timespan.
        /// </summary>
        /// <value>The video camera angle rhhopen start asset ID.</value>
        public string VideoCameraAngleRHHOpenStartAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.RHHOpen)?.FirstOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle RHHOpen timespan starts.
        /// </summary>
        /// <value>The position of the video camera angle RHHOpen start.</value>
        public System.TimeSpan? VideoCameraAngleRHHOpenPositionStart => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.RHHOpen)?.FirstOrDefault()?.PositionStart;

        /// <summary>
        /// Gets the video camera angle RHHOpen asset ID of the moniker video asset at the end of the timespan.
        /// </summary>
        /// <value>The video camera angle rhhopen end asset ID.</value>
        public string VideoCameraAngleRHHOpenEndAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.RHHOpen)?.LastOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle RHHOpen timespan ends.
        /// </summary>
        /// <value>The position of the video camera angle RHHOpen end.</value>
        public System.TimeSpan? VideoCameraAngleRHHOpenPositionEnd => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.RHHOpen)?.LastOrDefault()?.PositionEnd;

        /// <summary>
        /// Gets the video camera angle RHHOpen Standard Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle rhhopen standard URL.</value>
        public string VideoCameraAngleRHHOpenStandard => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.RHHOpen, EventAssetType.Standard);

        /// <summary>
        /// Gets the video camera angle RHHOpen Extended Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle rhhopen extended URL.</value>
        public string VideoCameraAngleRHHOpenExtended => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.RHHOpen, EventAssetType.Extended);

        /// <summary>
        /// Gets the video camera angle RHPOpen asset ID of the moniker video asset at the beginning of the timespan.
        /// </summary>
        /// <value>The video camera angle rhpopen start asset ID.</value>
        public string VideoCameraAngleRHPOpenStartAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.RHPOpen)?.FirstOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle RHPOpen timespan starts.
        /// </summary>
        /// <value>The position of the video camera angle RHPOpen start.</value>
        public System.TimeSpan? VideoCameraAngleRHPOpenPositionStart => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.RHPOpen)?.FirstOrDefault()?.PositionStart;

        /// <summary>
        /// Gets the video camera angle RHPOpen asset ID of the moniker video asset at the end of the timespan.
        /// </summary>
        /// <value>The video camera angle rhpopen end asset ID.</value>
        public string VideoCameraAngleRHPOpenEndAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.RHPOpen)?.LastOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle RHPOpen timespan ends.
        /// </summary>
        /// <value>The position of the video camera angle RHPOpen end.</value>
        public System.TimeSpan? VideoCameraAngleRHPOpenPositionEnd => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.RHPOpen)?.LastOrDefault()?.PositionEnd;

        /// <summary>
        /// Gets the video camera angle RHPOpen Standard Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle rhpopen standard URL.</value>
        public string VideoCameraAngleRHPOpenStandard => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.RHPOpen, EventAssetType.Standard);

        /// <summary>
        /// Gets the video camera angle RHPOpen Extended Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle rhpopen extended URL.</value>
        public string VideoCameraAngleRHPOpenExtended => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.RHPOpen, EventAssetType.Extended);

        /// <summary>
        /// Gets the video camera angle LHHOpen asset ID of the moniker video asset at the beginning of the timespan.
        /// </summary>
        /// <value>The video camera angle lhhopen start asset ID.</value>
        public string VideoCameraAngleLHHOpenStartAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.LHHOpen)?.FirstOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle LHHOpen timespan starts.
        /// </summary>
        /// <value>The position of the video camera angle LHHOpen start.</value>
        public System.TimeSpan? VideoCameraAngleLHHOpenPositionStart => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.LHHOpen)?.FirstOrDefault()?.PositionStart;

        /// <summary>
        /// Gets the video camera angle LHHOpen asset ID of the moniker video asset at the end of the timespan.
        /// </summary>
        /// <value>The video camera angle lhhopen end asset ID.</value>
        public string VideoCameraAngleLHHOpenEndAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.LHHOpen)?.LastOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle LHHOpen timespan ends.
        /// </summary>
        /// <value>The position of the video camera angle LHHOpen end.</value>
        public System.TimeSpan? VideoCameraAngleLHHOpenPositionEnd => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.LHHOpen)?.LastOrDefault()?.PositionEnd;

        /// <summary>
        /// Gets the video camera angle LHHOpen Standard Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle lhhopen standard URL.</value>
        public string VideoCameraAngleLHHOpenStandard => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.LHHOpen, EventAssetType.Standard);

        /// <summary>
        /// Gets the video camera angle LHHOpen Extended Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle lhhopen extended URL.</value>
        public string VideoCameraAngleLHHOpenExtended => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.LHHOpen, EventAssetType.Extended);

        /// <summary>
        /// Gets the video camera angle HighHome asset ID of the moniker video asset at the beginning of the timespan.
        /// </summary>
        /// <value>The video camera angle highhome start asset ID.</value>
        public string VideoCameraAngleHighHomeStartAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.HighHome)?.FirstOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle HighHome timespan starts.
        /// </summary>
        /// <value>The position of the video camera angle HighHome start.</value>
        public System.TimeSpan? VideoCameraAngleHighHomePositionStart => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.HighHome)?.FirstOrDefault()?.PositionStart;

        /// <summary>
        /// Gets the video camera angle HighHome asset ID of the moniker video asset at the end of the timespan.
        /// </summary>
        /// <value>The video camera angle highhome end asset ID.</value>
        public string VideoCameraAngleHighHomeEndAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.HighHome)?.LastOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle HighHome timespan ends.
        /// </summary>
        /// <value>The position of the video camera angle HighHome end.</value>
        public System.TimeSpan? VideoCameraAngleHighHomePositionEnd => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.HighHome)?.LastOrDefault()?.PositionEnd;

        /// <summary>
        /// Gets the video camera angle HighHome Standard Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle highhome standard URL.</value>
        public string VideoCameraAngleHighHomeStandard => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.HighHome, EventAssetType.Standard);

        /// <summary>
        /// Gets the video camera angle HighHome Extended Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle highhome extended URL.</value>
        public string VideoCameraAngleHighHomeExtended => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.HighHome, EventAssetType.Extended);

        /// <summary>
        /// Gets the video camera angle AboveHomePlate asset ID of the moniker video asset at the beginning of the timespan.
        /// </summary>
        /// <value>The video camera angle abovehomeplate start asset ID.</value>
        public string VideoCameraAngleAboveHomePlateStartAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.AboveHomePlate)?.FirstOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle AboveHomePlate timespan starts.
        /// </summary>
        /// <value>The position of the video camera angle AboveHomePlate start.</value>
        public System.TimeSpan? VideoCameraAngleAboveHomePlatePositionStart => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.AboveHomePlate)?.FirstOrDefault()?.PositionStart;

        /// <summary>
        /// Gets the video camera angle AboveHomePlate asset ID of the moniker video asset at the end of the timespan.
        /// </summary>
        /// <value>The video camera angle abovehomeplate end asset ID.</value>
        public string VideoCameraAngleAboveHomePlateEndAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.AboveHomePlate)?.LastOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle AboveHomePlate timespan ends.
        /// </summary>
        /// <value>The position of the video camera angle AboveHomePlate end.</value>
        public System.TimeSpan? VideoCameraAngleAboveHomePlatePositionEnd => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.AboveHomePlate)?.LastOrDefault()?.PositionEnd;

        /// <summary>
        /// Gets the video camera angle AboveHomePlate Standard Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle abovehomeplate standard URL.</value>
        public string VideoCameraAngleAboveHomePlateStandard => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.AboveHomePlate, EventAssetType.Standard);

        /// <summary>
        /// Gets the video camera angle AboveHomePlate Extended Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle abovehomeplate extended URL.</value>
        public string VideoCameraAngleAboveHomePlateExtended => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.AboveHomePlate, EventAssetType.Extended);

        /// <summary>
        /// Gets the video camera angle LowHome asset ID of the moniker video asset at the beginning of the timespan.
        /// </summary>
        /// <value>The video camera angle lowhome start asset ID.</value>
        public string VideoCameraAngleLowHomeStartAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.LowHome)?.FirstOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle LowHome timespan starts.
        /// </summary>
        /// <value>The position of the video camera angle LowHome start.</value>
        public System.TimeSpan? VideoCameraAngleLowHomePositionStart => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.LowHome)?.FirstOrDefault()?.PositionStart;

        /// <summary>
        /// Gets the video camera angle LowHome asset ID of the moniker video asset at the end of the timespan.
        /// </summary>
        /// <value>The video camera angle lowhome end asset ID.</value>
        public string VideoCameraAngleLowHomeEndAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.LowHome)?.LastOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle LowHome timespan ends.
        /// </summary>
        /// <value>The position of the video camera angle LowHome end.</value>
        public System.TimeSpan? VideoCameraAngleLowHomePositionEnd => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.LowHome)?.LastOrDefault()?.PositionEnd;

        /// <summary>
        /// Gets the video camera angle LowHome Standard Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle lowhome standard URL.</value>
        public string VideoCameraAngleLowHomeStandard => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.LowHome, EventAssetType.Standard);

        /// <summary>
        /// Gets the video camera angle LowHome Extended Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle lowhome extended URL.</value>
        public string VideoCameraAngleLowHomeExtended => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.LowHome, EventAssetType.Extended);

        /// <summary>
        /// Gets the video camera angle Baserunners asset ID of the moniker video asset at the beginning of the timespan.
        /// </summary>
        /// <value>The video camera angle baserunners start asset ID.</value>
        public string VideoCameraAngleBaserunnersStartAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Baserunners)?.FirstOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle Baserunners timespan starts.
        /// </summary>
        /// <value>The position of the video camera angle Baserunners start.</value>
        public System.TimeSpan? VideoCameraAngleBaserunnersPositionStart => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Baserunners)?.FirstOrDefault()?.PositionStart;

        /// <summary>
        /// Gets the video camera angle Baserunners asset ID of the moniker video asset at the end of the timespan.
        /// </summary>
        /// <value>The video camera angle baserunners end asset ID.</value>
        public string VideoCameraAngleBaserunnersEndAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Baserunners)?.LastOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle Baserunners timespan ends.
        /// </summary>
        /// <value>The position of the video camera angle Baserunners end.</value>
        public System.TimeSpan? VideoCameraAngleBaserunnersPositionEnd => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Baserunners)?.LastOrDefault()?.PositionEnd;

        /// <summary>
        /// Gets the video camera angle Baserunners Standard Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle baserunners standard URL.</value>
        public string VideoCameraAngleBaserunnersStandard => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.Baserunners, EventAssetType.Standard);

        /// <summary>
        /// Gets the video camera angle Baserunners Extended Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle baserunners extended URL.</value>
        public string VideoCameraAngleBaserunnersExtended => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.Baserunners, EventAssetType.Extended);

        /// <summary>
        /// Gets the video camera angle Defense asset ID of the moniker video asset at the beginning of the timespan.
        /// </summary>
        /// <value>The video camera angle defense start asset ID.</value>
        public string VideoCameraAngleDefenseStartAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Defense)?.FirstOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle Defense timespan starts.
        /// </summary>
        /// <value>The position of the video camera angle Defense start.</value>
        public System.TimeSpan? VideoCameraAngleDefensePositionStart => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Defense)?.FirstOrDefault()?.PositionStart;

        /// <summary>
        /// Gets the video camera angle Defense asset ID of the moniker video asset at the end of the timespan.
        /// </summary>
        /// <value>The video camera angle defense end asset ID.</value>
        public string VideoCameraAngleDefenseEndAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Defense)?.LastOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle Defense timespan ends.
        /// </summary>
        /// <value>The position of the video camera angle Defense end.</value>
        public System.TimeSpan? VideoCameraAngleDefensePositionEnd => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Defense)?.LastOrDefault()?.PositionEnd;

        /// <summary>
        /// Gets the video camera angle Defense Standard Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle defense standard URL.</value>
        public string VideoCameraAngleDefenseStandard => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.Defense, EventAssetType.Standard);

        /// <summary>
        /// Gets the video camera angle Defense Extended Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle defense extended URL.</value>
        public string VideoCameraAngleDefenseExtended => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.Defense, EventAssetType.Extended);

        /// <summary>
        /// Gets the video camera angle Other1BSide asset ID of the moniker video asset at the beginning of the timespan.
        /// </summary>
        /// <value>The video camera angle other1 b side start asset ID.</value>
        public string VideoCameraAngleOther1BSideStartAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other1BSide)?.FirstOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle Other1BSide timespan starts.
        /// </summary>
        /// <value>The position of the video camera angle Other1BSide start.</value>
        public System.TimeSpan? VideoCameraAngleOther1BSidePositionStart => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other1BSide)?.FirstOrDefault()?.PositionStart;

        /// <summary>
        /// Gets the video camera angle Other1BSide asset ID of the moniker video asset at the end of the timespan.
        /// </summary>
        /// <value>The video camera angle other1 b side end asset ID.</value>
        public string VideoCameraAngleOther1BSideEndAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other1BSide)?.LastOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle Other1BSide timespan ends.
        /// </summary>
        /// <value>The position of the video camera angle Other1BSide end.</value>
        public System.TimeSpan? VideoCameraAngleOther1BSidePositionEnd => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other1BSide)?.LastOrDefault()?.PositionEnd;

        /// <summary>
        /// Gets the video camera angle Other1BSide Standard Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle other1 b side standard URL.</value>
        public string VideoCameraAngleOther1BSideStandard => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.Other1BSide, EventAssetType.Standard);

        /// <summary>
        /// Gets the video camera angle Other1BSide Extended Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle other1 b side extended URL.</value>
        public string VideoCameraAngleOther1BSideExtended => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.Other1BSide, EventAssetType.Extended);

        /// <summary>
        /// Gets the video camera angle Other3BSide asset ID of the moniker video asset at the beginning of the timespan.
        /// </summary>
        /// <value>The video camera angle other3 b side start asset ID.</value>
        public string VideoCameraAngleOther3BSideStartAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other3BSide)?.FirstOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle Other3BSide timespan starts.
        /// </summary>
        /// <value>The position of the video camera angle Other3BSide start.</value>
        public System.TimeSpan? VideoCameraAngleOther3BSidePositionStart => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other3BSide)?.FirstOrDefault()?.PositionStart;

        /// <summary>
        /// Gets the video camera angle Other3BSide asset ID of the moniker video asset at the end of the timespan.
        /// </summary>
        /// <value>The video camera angle other3 b side end asset ID.</value>
        public string VideoCameraAngleOther3BSideEndAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other3BSide)?.LastOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle Other3BSide timespan ends.
        /// </summary>
        /// <value>The position of the video camera angle Other3BSide end.</value>
        public System.TimeSpan? VideoCameraAngleOther3BSidePositionEnd => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other3BSide)?.LastOrDefault()?.PositionEnd;

        /// <summary>
        /// Gets the video camera angle Other3BSide Standard Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle other3 b side standard URL.</value>
        public string VideoCameraAngleOther3BSideStandard => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.Other3BSide, EventAssetType.Standard);

        /// <summary>
        /// Gets the video camera angle Other3BSide Extended Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle other3 b side extended URL.</value>
        public string VideoCameraAngleOther3BSideExtended => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.Other3BSide, EventAssetType.Extended);

        /// <summary>
        /// Gets the video camera angle Other1 asset ID of the moniker video asset at the beginning of the timespan.
        /// </summary>
        /// <value>The video camera angle other1 start asset ID.</value>
        public string VideoCameraAngleOther1StartAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other1)?.FirstOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle Other1 timespan starts.
        /// </summary>
        /// <value>The position of the video camera angle Other1 start.</value>
        public System.TimeSpan? VideoCameraAngleOther1PositionStart => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other1)?.FirstOrDefault()?.PositionStart;

        /// <summary>
        /// Gets the video camera angle Other1 asset ID of the moniker video asset at the end of the timespan.
        /// </summary>
        /// <value>The video camera angle other1 end asset ID.</value>
        public string VideoCameraAngleOther1EndAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other1)?.LastOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle Other1 timespan ends.
        /// </summary>
        /// <value>The position of the video camera angle Other1 end.</value>
        public System.TimeSpan? VideoCameraAngleOther1PositionEnd => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other1)?.LastOrDefault()?.PositionEnd;

        /// <summary>
        /// Gets the video camera angle Other1 Standard Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle other1 standard URL.</value>
        public string VideoCameraAngleOther1Standard => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.Other1, EventAssetType.Standard);

        /// <summary>
        /// Gets the video camera angle Other1 Extended Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle other1 extended URL.</value>
        public string VideoCameraAngleOther1Extended => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.Other1, EventAssetType.Extended);

        /// <summary>
        /// Gets the video camera angle Other2 asset ID of the moniker video asset at the beginning of the timespan.
        /// </summary>
        /// <value>The video camera angle other2 start asset ID.</value>
        public string VideoCameraAngleOther2StartAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other2)?.FirstOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle Other2 timespan starts.
        /// </summary>
        /// <value>The position of the video camera angle Other2 start.</value>
        public System.TimeSpan? VideoCameraAngleOther2PositionStart => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other2)?.FirstOrDefault()?.PositionStart;

        /// <summary>
        /// Gets the video camera angle Other2 asset ID of the moniker video asset at the end of the timespan.
        /// </summary>
        /// <value>The video camera angle other2 end asset ID.</value>
        public string VideoCameraAngleOther2EndAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other2)?.LastOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle Other2 timespan ends.
        /// </summary>
        /// <value>The position of the video camera angle Other2 end.</value>
        public System.TimeSpan? VideoCameraAngleOther2PositionEnd => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other2)?.LastOrDefault()?.PositionEnd;

        /// <summary>
        /// Gets the video camera angle Other2 Standard Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle other2 standard URL.</value>
        public string VideoCameraAngleOther2Standard => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.Other2, EventAssetType.Standard);

        /// <summary>
        /// Gets the video camera angle Other2 Extended Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle other2 extended URL.</value>
        public string VideoCameraAngleOther2Extended => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.Other2, EventAssetType.Extended);

        /// <summary>
        /// Gets the video camera angle Other3 asset ID of the moniker video asset at the beginning of the timespan.
        /// </summary>
        /// <value>The video camera angle other3 start asset ID.</value>
        public string VideoCameraAngleOther3StartAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other3)?.FirstOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle Other3 timespan starts.
        /// </summary>
        /// <value>The position of the video camera angle Other3 start.</value>
        public System.TimeSpan? VideoCameraAngleOther3PositionStart => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other3)?.FirstOrDefault()?.PositionStart;

        /// <summary>
        /// Gets the video camera angle Other3 asset ID of the moniker video asset at the end of the timespan.
        /// </summary>
        /// <value>The video camera angle other3 end asset ID.</value>
        public string VideoCameraAngleOther3EndAssetId => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other3)?.LastOrDefault()?.AssetId;

        /// <summary>
        /// Gets the position of the moniker in seconds where the video camera angle Other3 timespan ends.
        /// </summary>
        /// <value>The position of the video camera angle Other3 end.</value>
        public System.TimeSpan? VideoCameraAngleOther3PositionEnd => VideoGroup?.VideoTracks?.GetComponents(VideoCameraAngle.Other3)?.LastOrDefault()?.PositionEnd;

        /// <summary>
        /// Gets the video camera angle Other3 Standard Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle other3 standard URL.</value>
        public string VideoCameraAngleOther3Standard => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.Other3, EventAssetType.Standard);

        /// <summary>
        /// Gets the video camera angle Other3 Extended Production URL of the concept video asset.
        /// </summary>
        /// <value>The video camera angle other3 extended URL.</value>
        public string VideoCameraAngleOther3Extended => VideoGroup?.VideoTracks?.GetVideoUrl(VideoCameraAngle.Other3, EventAssetType.Extended);

        // overridden hooks
        public virtual string SessionAwayTeamName { get; }
        /// <summary>
        /// This property is get-only with no initializer, so the base class always returns null.
        /// Only a derived class that overrides it can supply a value.
        /// </summary>
        public virtual string SessionAwayTeamId { get; }
        /// <summary>
        /// This is get-only and null in the base class. A derived event type that has swing data
        /// must override it, or the field is exported as null.
        /// </summary>
        public virtual string PitchSwingResult { get; }
        /// <summary>
        /// The base implementation always yields null. Overrides decide how pitch execution is
        /// turned into text.
        /// </summary>
        public virtual string PitchPitchExecution { get; }
        /// <summary>
        /// This is null unless overridden, and the base class gives no intended zone for any event
        /// type.
        /// </summary>
        public virtual string PitchIntendedPitchZone { get; }

    }
}
