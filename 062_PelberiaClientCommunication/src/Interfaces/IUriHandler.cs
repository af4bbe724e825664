/*
 * Declares Handle, which returns bool for an argument string, and a settable callback taking
 * string pairs.
 */
namespace Pelberia.Client.Communication.Interfaces
{
  public interface IUriHandler
  {
    bool Handle(string arguments);
    System.Action<System.ValueTuple<string, string>> ShowMessageAction { get; set; }
  }
}
