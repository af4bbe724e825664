using System;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.ServiceAvailability;

/// <summary>
/// Also pushes availability as a stream of booleans; dispose it to release it.
/// </summary>
public interface IServiceAvailability : IDisposable, IObservable<bool>
{
	/// <summary>
	/// This method executes a single connection attempt to the service endpoint and provides
	/// the result. In this way, this method is not taking into consideration the last status
	/// reported to the service but performs a connection attempt.
	/// </summary>
	Task<bool> IsAvailable();

	/// <summary>
	/// This property represents the current status of a service.
	/// <list type="bullet">
	/// <item>
	/// true: when a positive status is established for a service and the last status is updated.
	/// </item>
	/// <item>
	/// false: when the service is not available, for example the
	/// client cannot connect to remote service.
	/// </item>
	/// </list>
	/// </summary>
	bool LastStatus { get; }

	/// <summary>
	/// This property signals the reason why a service is not available. In case the service status
	/// is "false", you can retrieve information about the error. In this way you can signal to the
	/// user the cause of a service unavailability.
	/// </summary>
	Exception LastError { get; }

	/// <summary>
	/// This method allows to update the service status specifying the time stamp.
	/// </summary>
	/// <param name="timeStamp">The time stamp of the capture operation.</param>
	/// <param name="available">
	/// The value "true" signals a positive status, and
	/// the value "false" means a service is not available.
	/// </param>
	/// <param name="error">
	/// This parameter can be used to set a possible cause of
	/// service unavailability when the "available" value is false.
	/// </param>
	void SetStatus(DateTime timeStamp, bool available, Exception error = null);
}
