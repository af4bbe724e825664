using System.Linq;

namespace LanvaLix.Operations
{
    /// <summary>
    /// An enumeration defining operations upload job status
    /// Migrated from GameUpload Project
    /// </summary>
    public enum UploadJobStatus : uint
    {
        /// <summary>
        /// The base type is uint and values are explicit but out of order, for example ReadyToP0QA
        /// is 24 and is listed after 37.
        /// </summary>
        SmoothEncoding = 21,
        CreatingHyperAsset = 22,
        PreparingToP0 = 23,
        ChiefOpsReview = 27,
        WaitingForEncoder = 34,
        EncodingInProgress = 37,
        ReadyToP0QA = 24,
        /// <summary>
        /// There is no zero member, so an unset status is unnamed.
        /// </summary>
        EncodingFailed = 33
    }
}
