/*
 * Lists game phases in increasing value: upload, encoding, prep, three logging phases, logger QA,
 * then Published.
 */
using System.Text;

namespace LanvaLix.Operations.Customer
{
    public enum GamePhase
    {
        Unknown,
        Uploading,
        UploadComplete,
        Encoding,
        GamePrep,
        Phase1Logging,
        Phase2Logging,
        Phase3Logging,
        LoggerQA,
        Published
    }
}
