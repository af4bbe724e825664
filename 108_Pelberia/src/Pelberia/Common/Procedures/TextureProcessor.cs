/*
 * Async copy-and-process callback returning a content variant's file and name.
 */
using System.Threading.Tasks;

namespace Pelberia.Common.Procedures
{
    public delegate Task<(string contentVariantFile, string contentVariantName)> CopyAndProcessDelegate(string source, string destination);
}
