/*
 * Exposes caller properties as a read-only string-to-string dictionary property.
 */
using System.Collections.Generic;

namespace Pelberia.Client.Web.Transport
{
    public interface ICallerApplication
    {
        IDictionary<string, string> CallerProperties { get; }
    }
}
