/*
 * Declares a disposable service that ensures a custom scheme association, registers a main
 * instance and processes start arguments.
 */
using System;

namespace Pelberia.Client.Communication.Interfaces
{
  public interface ICustomAppSchemeService: IDisposable
  {
    void EnsureCustomSchemeAssociation();
    bool RegisterAsMainInstance();

    bool ProcessInitArguments(string parameters);
  }
}
