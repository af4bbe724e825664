/*
 * Lists operations stages in declared order, from NotStarted (0) to LoggingQA (4).
 */
using System.Text;

namespace Pelberia.Baseball.Model.Games
{
    public enum OpsPhase
    {
        NotStarted,
        Encoding,
        VideoAssetQA,
        Logging,
        LoggingQA
    }
}
