/*
 * Async callback taking a tracker, old and new content names, file, locale and variant info.
 */
using System.Threading.Tasks;
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
    public delegate Task EarlyProcessDelegate(TypeInstanceTracker tracker, string oldContentName, string contentFile, string contentName, string locale, VariantInfo variantInfo);
}
