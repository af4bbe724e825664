/*
 * Sends each create or update of local capture events through the shared IFlow. It hands the flow
 * the change store, an action that records the change, the web call, the local call and an audit
 * context. The change store and audit store are built once in the constructor from their
 * factories, and every call reuses them. How the flow picks between the web and local actions is
 * left entirely to IFlow.
 */
using DynamicData.Kernel;
using Pelberia.Data.Commands;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;
using LanvaLix.Editor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.OfflineSupport;

internal class LocalCaptureEventsCommands : IDataLocalCaptureEventsCommands
{
		private readonly IDataLocalCaptureEventsCommands _webCommands;
		private readonly IDataLocalCaptureEventsCommands _localCommands;
		private readonly IChangesStore<LocalCaptureEvent> _localCaptureChanges;
		private readonly IAuditStore<LocalCaptureEvent> _localCaptureAudit;
		private readonly IFlow _flow;

		/// <summary>
		/// The local implementation comes first and the web one second, and both share one
		/// interface type, so swapping the arguments would compile but reverse the two paths.
		/// </summary>
		public LocalCaptureEventsCommands(IDataLocalCaptureEventsCommands localCommands, IDataLocalCaptureEventsCommands webCommands,
			IChangesStoreFactory changesStoreFactory, IAuditStoreFactory auditStoreFactory, IFlow flow)
		{
			_localCommands = localCommands;
			_webCommands = webCommands;
			// Only the flow is null-checked here. The two factories are called straight away
			// below, so they must be non-null as well.
			_flow = flow ?? throw new ArgumentNullException(nameof(flow));

			_localCaptureChanges = changesStoreFactory.CreateLocalCaptureEventChangesStore();
			_localCaptureAudit = auditStoreFactory.CreateLocalCaptureEventAuditStore();
		}

		public async Task Create(LocalCaptureEvent localCaptureEvent)
		{
			var audit = new AuditContext<LocalCaptureEvent>(OperationMode.OnDemand, OperationType.Add, _localCaptureAudit,
				localCaptureEvent);
			await _flow.ProcessCommand(_localCaptureChanges, () => _localCaptureChanges.RegisterAdd(localCaptureEvent),
				() => _webCommands.Create(localCaptureEvent), () => _localCommands.Create(localCaptureEvent), audit);
		}

		public async Task Create(IEnumerable<LocalCaptureEvent> localCaptureEvents)
		{
			// Materialising the sequence once means the deferred lambdas below all enumerate the
			// same items instead of re-running a lazy query each time.
			localCaptureEvents = localCaptureEvents.AsArray();
			// The audit receives the array produced above, so it records exactly the events that
			// are registered and sent.
			var audit = new AuditContext<LocalCaptureEvent>(OperationMode.OnDemand, OperationType.Add, _localCaptureAudit, localCaptureEvents.AsArray());
			await _flow.ProcessCommand(_localCaptureChanges, () => _localCaptureChanges.RegisterAdd(localCaptureEvents),
				() => _webCommands.Create(localCaptureEvents), () => _localCommands.Create(localCaptureEvents), audit);
		}

		public Task Update(LocalCaptureEvent localCaptureEvent)
		{
			var audit = new AuditContext<LocalCaptureEvent>(OperationMode.OnDemand, OperationType.Update, _localCaptureAudit, localCaptureEvent);
			// Returns the flow's task directly rather than awaiting it, with the same outcome as
			// the async Create overloads.
			return _flow.ProcessCommand(_localCaptureChanges, () => _localCaptureChanges.RegisterUpdate(localCaptureEvent), () => _webCommands.Update(localCaptureEvent), () => _localCommands.Update(localCaptureEvent), audit);
		}
	}
