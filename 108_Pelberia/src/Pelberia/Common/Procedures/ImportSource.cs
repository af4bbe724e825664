/*
 * Where an import came from; Unknown is the default zero value.
 */
namespace Pelberia.Common.Procedures
{
    public enum ImportSource
    {
        Unknown,
        LocalFile,
        Workspace,
    }
}
