/*
 * Defines the XML shape of a SportsMXFData document for System.Xml.Serialization: a root with
 * header fields, a Games wrapper holding one Game, document-level PrivateMetadata, and a Plays
 * wrapper holding repeated Play elements, each with its own Views. Every property maps to a child
 * element of the same name. PrivateMetadata, with its OpenExchange and DVSport parts, appears at
 * three levels: document, game and play. Almost every value stays a string, so dates, times,
 * counts and yard figures keep their raw element text; only Play.FullSequence and Play.PlayNumber
 * are parsed as integers.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Pelberia.Media.Formats.XChange
{
    /// <summary>
    /// XmlRoot takes effect only when a type is serialized on its own. When the type is nested, the
    /// element name comes from the XmlElement attribute on the parent's property.
    /// </summary>
    [XmlRoot(ElementName = "OpenExchange")]
    public class OpenExchange
    {
        /// <summary>
        /// Every field here is optional text, and a missing element leaves the property null.
        /// </summary>
        [XmlElement(ElementName = "NCAAGameNumber")]
        public string NCAAGameNumber { get; set; }
        [XmlElement(ElementName = "Phase")]
        public string Phase { get; set; }
        [XmlElement(ElementName = "AssetGUID")]
        public string AssetGUID { get; set; }
        [XmlElement(ElementName = "TeamGameNumber")]
        public string TeamGameNumber { get; set; }
        [XmlElement(ElementName = "PlayGUID")]
        public string PlayGUID { get; set; }
    }

    [XmlRoot(ElementName = "PrivateMetadata")]
    public class PrivateMetadata
    {
        [XmlElement(ElementName = "OpenExchange")]
        public OpenExchange OpenExchange { get; set; }
        /// <summary>
        /// PrivateMetadata may carry either part or both, and an absent part stays null, so readers
        /// must check each one.
        /// </summary>
        [XmlElement(ElementName = "DVSport")]
        public DVSport DVSport { get; set; }
    }

    [XmlRoot(ElementName = "Game")]
    public class Game
    {
        [XmlElement(ElementName = "GameID")]
        public string GameID { get; set; }
        [XmlElement(ElementName = "Name")]
        public string Name { get; set; }
        /// <summary>
        /// Date is kept as raw text; no date format is imposed or checked.
        /// </summary>
        [XmlElement(ElementName = "Date")]
        public string Date { get; set; }
        [XmlElement(ElementName = "OriginatingTeam")]
        public string OriginatingTeam { get; set; }
        [XmlElement(ElementName = "OriginatingTeamGameNumber")]
        public string OriginatingTeamGameNumber { get; set; }
        [XmlElement(ElementName = "HomeTeam")]
        public string HomeTeam { get; set; }
        [XmlElement(ElementName = "VisitingTeam")]
        public string VisitingTeam { get; set; }
        [XmlElement(ElementName = "Sport")]
        public string Sport { get; set; }
        [XmlElement(ElementName = "Location")]
        public string Location { get; set; }
        /// <summary>
        /// TotalPlayCount is text and is not parsed or compared with the number of Play elements in
        /// these types.
        /// </summary>
        [XmlElement(ElementName = "TotalPlayCount")]
        public string TotalPlayCount { get; set; }
        [XmlElement(ElementName = "ExchangeType")]
        public string ExchangeType { get; set; }
        [XmlElement(ElementName = "ExternalStatsRef")]
        public string ExternalStatsRef { get; set; }
        [XmlElement(ElementName = "InternalGameId")]
        public string InternalGameId { get; set; }
        [XmlElement(ElementName = "LeagueID")]
        public string LeagueID { get; set; }
        [XmlElement(ElementName = "PrivateMetadata")]
        public PrivateMetadata PrivateMetadata { get; set; }
    }

    [XmlRoot(ElementName = "Games")]
    public class Games
    {
        /// <summary>
        /// Holds a single Game rather than a list.
        /// </summary>
        [XmlElement(ElementName = "Game")]
        public Game Game { get; set; }
    }

    [XmlRoot(ElementName = "DVSport")]
    public class DVSport
    {
        [XmlElement(ElementName = "FilmRoom")]
        public string FilmRoom { get; set; }
        [XmlElement(ElementName = "HomeTeam")]
        public string HomeTeam { get; set; }
        [XmlElement(ElementName = "VisitingTeam")]
        public string VisitingTeam { get; set; }
        [XmlElement(ElementName = "ScoutTeam")]
        public string ScoutTeam { get; set; }
        [XmlElement(ElementName = "SOB")]
        public string SOB { get; set; }
    }

    [XmlRoot(ElementName = "View")]
    public class View
    {
        /// <summary>
        /// MarkIn, Duration and UtcStart stay as text; no time unit or format is applied here.
        /// </summary>
        [XmlElement(ElementName = "MarkIn")]
        public string MarkIn { get; set; }
        [XmlElement(ElementName = "Duration")]
        public string Duration { get; set; }
        [XmlElement(ElementName = "CameraView")]
        public string CameraView { get; set; }
        [XmlElement(ElementName = "UtcStart")]
        public string UtcStart { get; set; }
    }

    [XmlRoot(ElementName = "Views")]
    public class Views
    {
        /// <summary>
        /// XmlElement on a list makes each View a direct child of Views, with no extra wrapper
        /// element, so two View elements inside Views give a list of two items.
        /// </summary>
        [XmlElement(ElementName = "View")]
        public List<View> View { get; set; }
    }

    [XmlRoot(ElementName = "Play")]
    public class Play
    {
        [XmlElement(ElementName = "PrivateMetadata")]
        public PrivateMetadata PrivateMetadata { get; set; }
        [XmlElement(ElementName = "PlayID")]
        public string PlayID { get; set; }
        /// <summary>
        /// FullSequence is an int, so XmlSerializer parses it and throws on text that is not an
        /// integer, while a missing element leaves 0. XChangeUtils sorts plays by this value and
        /// rejects repeats across documents, so two plays that both lack FullSequence collide at 0.
        /// </summary>
        [XmlElement(ElementName = "FullSequence")]
        public int FullSequence { get; set; }
        [XmlElement(ElementName = "GameID")]
        public string GameID { get; set; }
        /// <summary>
        /// PlayNumber is parsed the same way, but XChangeUtils does not use it for ordering.
        /// </summary>
        [XmlElement(ElementName = "PlayNumber")]
        public int PlayNumber { get; set; }
        [XmlElement(ElementName = "PlayType")]
        public string PlayType { get; set; }
        [XmlElement(ElementName = "VideoType")]
        public string VideoType { get; set; }
        /// <summary>
        /// Down through TacklerJerseyNum are raw text, so empty or non-numeric values pass through
        /// unchanged.
        /// </summary>
        [XmlElement(ElementName = "Down")]
        public string Down { get; set; }
        [XmlElement(ElementName = "Distance")]
        public string Distance { get; set; }
        [XmlElement(ElementName = "Yardline")]
        public string Yardline { get; set; }
        [XmlElement(ElementName = "Quarter")]
        public string Quarter { get; set; }
        [XmlElement(ElementName = "Series")]
        public string Series { get; set; }
        [XmlElement(ElementName = "SeriesPlay")]
        public string SeriesPlay { get; set; }
        [XmlElement(ElementName = "SeriesEnd")]
        public string SeriesEnd { get; set; }
        [XmlElement(ElementName = "Gain")]
        public string Gain { get; set; }
        [XmlElement(ElementName = "BallCarrierJerseyNumber")]
        public string BallCarrierJerseyNumber { get; set; }
        [XmlElement(ElementName = "PassResult")]
        public string PassResult { get; set; }
        [XmlElement(ElementName = "PenaltyType")]
        public string PenaltyType { get; set; }
        [XmlElement(ElementName = "PenaltyYards")]
        public string PenaltyYards { get; set; }
        [XmlElement(ElementName = "PenaltyJerseyNum")]
        public string PenaltyJerseyNum { get; set; }
        [XmlElement(ElementName = "TacklerJerseyNum")]
        public string TacklerJerseyNum { get; set; }
        [XmlElement(ElementName = "ExternalStatsID")]
        public string ExternalStatsID { get; set; }
        [XmlElement(ElementName = "Views")]
        public Views Views { get; set; }
    }

    [XmlRoot(ElementName = "Plays")]
    public class Plays
    {
        /// <summary>
        /// Repeated Play elements sit directly inside Plays in document order; XChangeUtils
        /// reorders them by FullSequence.
        /// </summary>
        [XmlElement(ElementName = "Play")]
        public List<Play> Play { get; set; }
    }

    /// <summary>
    /// Root type that XChangeSerializer hands to XmlSerializer; when deserializing, the document's
    /// root element must carry this XmlRoot name.
    /// </summary>
    [XmlRoot(ElementName = "SportsMXFData")]
    public class SportsMXFData
    {
        /// <summary>
        /// Header fields, TimeStamp included, are kept as text.
        /// </summary>
        [XmlElement(ElementName = "SportsMetadataSchema")]
        public string SportsMetadataSchema { get; set; }
        [XmlElement(ElementName = "MetadataVersion")]
        public string MetadataVersion { get; set; }
        [XmlElement(ElementName = "FileName")]
        public string FileName { get; set; }
        [XmlElement(ElementName = "TimeStamp")]
        public string TimeStamp { get; set; }
        [XmlElement(ElementName = "Games")]
        public Games Games { get; set; }
        [XmlElement(ElementName = "PrivateMetadata")]
        public PrivateMetadata PrivateMetadata { get; set; }
        [XmlElement(ElementName = "Plays")]
        public Plays Plays { get; set; }
    }
}
