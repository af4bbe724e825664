/*
 * Declares a single awaitable operation that takes a URL string.
 */
using System.Threading.Tasks;

namespace Pelberia.Client.Communication.Interfaces
{
  public interface IOpenUrlService
  {
    Task OpenUrl(string url);
  }
}
