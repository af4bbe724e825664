namespace Pelberia.Baseball.App;

/// <summary>
/// The baseball app's controller: sign-in, sign-out and the application state (see ApplicationController).
/// </summary>
public interface IApplicationController : IApplicationControllerBase
{
}
