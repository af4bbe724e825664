/*
 * Defines the video annotation documents and the request shapes used to work on them. An
 * Annotation points at an asset and a game event and holds frames, each with bounding boxes, key
 * points, player actions and a court-to-image homography, plus separate annotator and QA workflow
 * state. The request classes cover reserving games for annotators or QA reviewers, searching and
 * paging by category and status, bulk edits of assignment and status, frame updates, merging
 * annotation categories and moving images to S3 storage.
 */
namespace LanvaLix.VideoAnalysis
{
    using System;

    public class Annotation:IApiEntity, IDocument
    {
        public string Id { get; set; }

        public uint Iid { get; set; }

        public DateTime Updated { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime Deleted { get; set; }

        public OwnerRef Owner { get; set; }

        public bool Internal { get; set; }

        public string DatasetId { get; set; }

        public string AssetId { get; set; }

        /// <summary>
        /// Keeps job flags and file properties of the source video next to the annotation.
        /// </summary>
        public AssetInfo AssetInfo { get; set; }

        /// <summary>
        /// Start and event times are unsigned, so none can be negative; EventStartTime and
        /// EventEndTime bracket the annotated event.
        /// </summary>
        public ulong StartTime { get; set; }

        public ulong EventStartTime { get; set; }
        public ulong EventEndTime { get; set; }
        public string EventId { get; set; }
        public string GameId { get; set; }
        public string LeagueId { get; set; }
        public string ClipUrl { get; set; }

        public string M3u8 { get; set; }

        /// <summary>
        /// UpdateAnnotation carries the same frame type, so edits send frames in this shape.
        /// </summary>
        public FrameWithBoundingBoxes[] Frames { get; set; }

        public string Category { get;set;}
        public bool HighPriority { get;set;}
        public string AnnotatorId { get; set; }

        public DateTime DateAnnotated { get; set; }

        /// <summary>
        /// Annotator and QA progress are tracked apart: Status goes with AnnotatorId and
        /// DateAnnotated, QaStatus with QaId and DateQa.
        /// </summary>
        public AnnotationStatus Status { get; set; }

        /// <summary>
        /// Progress values reported by the annotator; UpdateAnnotation carries the same two fields.
        /// </summary>
        public float CompletedPercent { get; set; }

        public float TimeSpentInSeconds { get; set; }

        public string Comment { get; set; }

        public string QaId { get; set; }
        public DateTime DateQa { get; set; }
        public QaAnnotationStatus QaStatus { get; set; }
    }

    public class FrameWithBoundingBoxes
    {
        /// <summary>
        /// A frame can be found by its FrameId number or by its time in Milliseconds.
        /// </summary>
        public int FrameId { get; set; }

        public ulong Milliseconds { get; set; }
        public string Label { get; set; }

        /// <summary>
        /// A planar homography is a 3x3 matrix, so a flattened one holds nine values; the array
        /// length is not checked here.
        /// </summary>
        public double[] CourtToImageHomography { get; set; }

        public BoundingBox[] BoundingBoxes { get; set; }

        public PlayerAction[] PlayerActions { get; set; }
    }

    /// <summary>
    /// A box given by X, Y, Width and Height as floats, with optional key points, a label,
    /// occlusion state and the player it belongs to.
    /// </summary>
    public class BoundingBox
    {
        public float X { get; set; }

        public float Y { get; set; }

        public float Width { get; set; }

        public float Height { get; set; }

        public Point[] KeyPoints { get; set; }

        public string Label { get; set; }

        /// <summary>
        /// Nullable so a box can be marked present, absent or left unset.
        /// </summary>
        public bool? Exists { get; set; }
        public Occlusion Occluded { get; set; }

        public string PlayerId { get; set; }
        public string PlayerJerseyNumber { get; set; }
        public string PlayerAffiliation { get; set; }

        /// <summary>
        /// Holds the object's place in 3D and on a 2D plane in feet, apart from the box in the
        /// image.
        /// </summary>
        public ObjectPosition Position { get; set; }
    }

    public class Point
    {
        public float X { get; set; }
        public float Y { get; set; }
    }

    public class ObjectPosition
    {
        public float X3d { get;set;}
        public float Y3d { get;set;}
        public float Z3d { get;set;}
        public float X2dFeet { get;set;}
        public float Y2dFeet { get;set;}
    }

    /// <summary>
    /// JerseyNumber is a nullable int here, while BoundingBox keeps the jersey number as a string.
    /// </summary>
    public class PlayerAction
    {
        public string PlayerId { get; set; }
        public int? JerseyNumber { get; set; }
        public string Action { get; set; }
    }

    /// <summary>
    /// Job fields are flags, while File fields hold measured bitrate, frame width and height, and a
    /// size stored as long so large files fit.
    /// </summary>
    public class AssetInfo
    {
        public bool JobBitrate { get; set; }
        public bool JobHighQuality { get; set; }
        public bool JobTvSource { get; set; }
        public int FileBitrate { get; set; }
        public int FileVideoWidth { get; set; }
        public int FileVideoHeight { get; set; }
        public long FileFileSize { get; set; }
    }

    /// <summary>
    /// A count tied to one date; GetDailyCounts asks for these by category.
    /// </summary>
    public class AnnotationDailyCount
    {
        public DateTime Date { get; set; }
        public int Count { get; set; }
    }

    public class EditAnnotations
    {
        public EditAnnotation[] Edits { get; set; }
    }

    /// <summary>
    /// Both statuses are nullable, so an edit can leave a status out and carry only the fields it
    /// sets.
    /// </summary>
    public class EditAnnotation
    {
        public string AnnotationId { get; set; }
        public string AnnotatorId { get; set; }
        public AnnotationStatus? Status { get; set; }
        public string QaId { get; set; }
        public QaAnnotationStatus? QaStatus { get; set; }
    }

    /// <summary>
    /// Queries events by game ids and event type names for one camera angle and dataset.
    /// </summary>
    public class GameEventsQuery
    {
        public string[] GameIds { get; set; }
        public string[] EventTypes { get; set; }
        public string AngleName { get; set; }
        public string DatasetId { get; set; }
    }

    /// <summary>
    /// Mirrors GetByQa for annotators: a category, an annotator id, an optional status and Skip and
    /// Take for paging.
    /// </summary>
    public class GetByAnnotator
    {
        public string Category { get; set; }
        public string AnnotatorId { get; set; }
        public AnnotationStatus? Status { get; set; }
        public int? Skip { get; set; }
        public int? Take { get; set; }
    }

    public class GetByQa
    {
        public string Category { get; set; }
        public string QaId { get; set; }
        public QaAnnotationStatus? QaStatus { get; set; }
        public int? Skip { get; set; }
        public int? Take { get; set; }
    }

    public class GetDailyCounts
    {
        public string Category { get; set; }
    }

    public class GetNextReservedGame
    {
        public string Category { get; set; }
        public string AnnotatorId { get; set; }
    }

    /// <summary>
    /// NewStatus can be left null, so a report may carry a message alone; Fatal flags the report as
    /// fatal.
    /// </summary>
    public class JobState:ApiEntity
    {
        public string JobId { get; set; }
        public string OperationsJobId { get; set; }
        public string GameId { get; set; }
        public string AssetId { get; set; }
        public JobStatus? NewStatus { get; set; }
        public string Message { get; set; }
        public bool Fatal { get; set; }
    }

    /// <summary>
    /// Names three categories: a base, an enrichment to merge into it, and a target for the result.
    /// The two subclasses add no fields, so the class alone tells frame-by-frame merging from
    /// by-label merging.
    /// </summary>
    public class MergeAnnotationsBase
    {
        public string BaseAnnotationCategory { get; set; }
        public string EnrichmentAnnotationCategory { get; set; }
        public string TargetAnnotationCategory { get; set; }
    }

    public class MergeAnnotationsFrameByFrame : MergeAnnotationsBase
    {
    }

    public class MergeAnnotationsByLabel : MergeAnnotationsBase
    {
    }

    public class RemoveReservationsForAnnotator
    {
        public string AnnotatorId { get; set; }
        public string Category { get; set; }
    }

    /// <summary>
    /// Shares category and sample count with ReserveNextGameForQa; this one takes an annotator id,
    /// the other a QA id.
    /// </summary>
    public class ReserveNextGame
    {
        public string AnnotatorId { get; set; }
        public string Category { get; set; }
        public int NumberOfSamples { get; set; }
    }

    public class ReserveNextGameForQa
    {
        public string QaId { get; set; }
        public string Category { get; set; }
        public int NumberOfSamples { get; set; }
    }

    /// <summary>
    /// Pages through the images of one annotation with optional Skip and Take.
    /// </summary>
    public class S3ImagesQuery
    {
        public string AnnotationId { get; set; }
        public int? Skip { get; set; }
        public int? Take { get; set; }
    }

    /// <summary>
    /// Search filter with an optional date, lists of annotator and QA statuses, Skip and Take
    /// paging and a free-form Sort string.
    /// </summary>
    public class SearchAnnotations
    {
        public string Id { get; set; }
        public string AnnotatorId { get; set; }
        public DateTime? DateAnnotated { get; set; }
        public string Category { get; set; }
        public System.Collections.Generic.List<AnnotationStatus> Statuses { get; set; }
        public System.Collections.Generic.List<QaAnnotationStatus> QaStatuses { get; set; }
        public int? Skip { get; set; }
        public int? Take { get; set; }
        public string Sort { get; set; }
    }

    /// <summary>
    /// Names the annotation to skip and a comment with it.
    /// </summary>
    public class SkipAnnotation
    {
        public string Id { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>
    /// Unlike in EditAnnotation, QaStatus here is not nullable, so an update always carries a QA
    /// status value.
    /// </summary>
    public class UpdateAnnotation
    {
        public string Id { get; set; }
        public FrameWithBoundingBoxes[] Frames { get; set; }
        public float CompletedPercent { get; set; }
        public float TimeSpentInSeconds { get; set; }
        public string Comment { get; set; }
        public QaAnnotationStatus QaStatus { get; set; }
    }

    public class UploadImagesToS3
    {
        public Image[] Images { get; set; }
    }

    /// <summary>
    /// An image can carry its bytes, an S3 key and a presigned URL, which is a time-limited URL S3
    /// issues for access without other credentials.
    /// </summary>
    public class Image
    {
        public string Key { get; set; }
        public string PresignedUrl { get; set; }
        public byte[] Data { get; set; }
    }
}
