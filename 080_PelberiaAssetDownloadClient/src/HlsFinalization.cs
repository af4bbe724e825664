/*
 * Tracks how many segments have been finalized against how many are expected. Finalization is
 * reached when the count is a nonzero multiple of the expectation.
 */
namespace Pelberia.Asset.DownloadClient
{
    public class HlsFinalization
    {
        private int _expectedFinalSegments = -1;

        public HlsFinalization()
        {
            ExpectedFinalSegments = -1;
            FinalizedSegmentsCount = 0;
        }

        public HlsFinalization(int expectedFinalSegments, int finalizedSegmentsCount)
        {
            ExpectedFinalSegments = expectedFinalSegments;
            FinalizedSegmentsCount = finalizedSegmentsCount;
        }

        public int ExpectedFinalSegments
        {

            get => _expectedFinalSegments;
            // The value only rises: setting 4 then 2 keeps 4, and because the field starts at -1,
            // anything below -1 is ignored.
            set => _expectedFinalSegments = value > _expectedFinalSegments ? value : _expectedFinalSegments;
        }

        public int FinalizedSegmentsCount { get; set; }

        public static bool IsHlsFinalized(int finalizedSegmentsCount, int expectedFinalSegments)
        {
            // With 4 expected, a count of 8 gives true and a count of 6 gives false.
            return finalizedSegmentsCount != 0 && finalizedSegmentsCount % expectedFinalSegments == 0;
        }

        public static bool IsHlsFinalized(HlsFinalization hf)
        {
            // Also returns false while ExpectedFinalSegments is still -1.
            return hf.ExpectedFinalSegments != -1 && hf.FinalizedSegmentsCount != 0 && hf.FinalizedSegmentsCount % hf.ExpectedFinalSegments == 0;
        }
    }
}
