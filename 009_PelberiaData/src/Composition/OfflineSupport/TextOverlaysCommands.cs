/*
 * Routes text overlay and image overlay commands through the shared IFlow. Web and local
 * implementations receive the full TextOverlayState. Change registration and audit work on its
 * Data entity, or on the id alone for deletes. Text overlays and image overlays each get their own
 * change store and audit store, created once in the constructor. AddImage uses the image stores,
 * so its changes are tracked apart from the text overlay changes.
 */
using DynamicData.Kernel;
using Pelberia.Data.Commands;
using Pelberia.Data.Entities;
using Pelberia.Data.OfflineSupport;
using Pelberia.Data.OfflineSupport.Audit;
using LanvaLix.Editor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelberia.Data.Composition.OfflineSupport
{
	public class TextOverlaysCommands : ITextOverlaysCommands
	{
		private readonly ITextOverlaysCommands _localCommands;
		private readonly ITextOverlaysCommands _webCommands;
		private readonly IChangesStore<TextOverlay> _textOverlayChanges;
		private readonly IAuditStore<TextOverlay> _textOverlayAudit;
		private readonly IChangesStore<ImageOverlayEntity> _imageOverlayChanges;
		private readonly IAuditStore<ImageOverlayEntity> _imageOverlayAudit;
		private readonly IFlow _flow;

		/// <summary>
		/// The local implementation comes before the web one, and both have the same type, so
		/// argument order decides which is which.
		/// </summary>
		public TextOverlaysCommands(ITextOverlaysCommands localCommands, ITextOverlaysCommands webCommands, IChangesStoreFactory changesStoreFactory, IAuditStoreFactory auditStoreFactory, IFlow flow)
		{
			_localCommands = localCommands;
			_webCommands = webCommands;
			_flow = flow ?? throw new ArgumentNullException(nameof(flow));

			_textOverlayChanges = changesStoreFactory.CreateTextOverlayChangesStore();
			_textOverlayAudit = auditStoreFactory.CreateTextOverlayAuditStore();
			_imageOverlayChanges = changesStoreFactory.CreateImageOverlayChangesStore();
			_imageOverlayAudit = auditStoreFactory.CreateImageOverlayAuditStore();
		}

		public async Task Create(TextOverlayState textOverlay)
		{
			// Only the TextOverlay entity is audited and registered, not the surrounding state
			// object.
			var audit = new AuditContext<TextOverlay>(OperationMode.OnDemand, OperationType.Add, _textOverlayAudit, textOverlay.Data);
			await _flow.ProcessCommand(_textOverlayChanges, () => _textOverlayChanges.RegisterAdd(textOverlay.Data), () => _webCommands.Create(textOverlay), () => _localCommands.Create(textOverlay), audit);
		}

		public async Task Create(IEnumerable<TextOverlayState> textOverlays)
		{
			// The states are materialised first, so the web and local lambdas enumerate a fixed
			// set of items.
			textOverlays = textOverlays.AsArray();
			// The entities are projected once into an array, so registration and audit share the
			// same instances. For three states this gives a three-element entity array.
			var entities = textOverlays.Select(e => e.Data).ToArray();
			var audit = new AuditContext<TextOverlay>(OperationMode.OnDemand, OperationType.Add, _textOverlayAudit, entities.AsArray());
			await _flow.ProcessCommand(_textOverlayChanges, () => _textOverlayChanges.RegisterAdd(entities), () => _webCommands.Create(textOverlays), () => _localCommands.Create(textOverlays), audit);
		}

		public async Task Update(TextOverlayState textOverlay)
		{
			var audit = new AuditContext<TextOverlay>(OperationMode.OnDemand, OperationType.Update, _textOverlayAudit, textOverlay.Data);
			await _flow.ProcessCommand(_textOverlayChanges, () => _textOverlayChanges.RegisterUpdate(textOverlay.Data), () => _webCommands.Update(textOverlay), () => _localCommands.Update(textOverlay), audit);
		}

		public async Task Delete(string id)
		{
			// A delete carries only the id, so the audit context is built from the id rather than
			// from an entity.
			var audit = new AuditContext<TextOverlay>(OperationMode.OnDemand, OperationType.Delete, _textOverlayAudit, id);
			await _flow.ProcessCommand(_textOverlayChanges, () => _textOverlayChanges.RegisterDelete(id), () => _webCommands.Delete(id), () => _localCommands.Delete(id), audit);
		}

		public async Task AddImage(ImageOverlayEntity imageOverlay)
		{
			var audit = new AuditContext<ImageOverlayEntity>(OperationMode.OnDemand, OperationType.Add, _imageOverlayAudit, imageOverlay);
			// This uses the image overlay change and audit stores rather than the text overlay
			// ones.
			await _flow.ProcessCommand(_imageOverlayChanges, () => _imageOverlayChanges.RegisterAdd(imageOverlay), () => _webCommands.AddImage(imageOverlay), () => _localCommands.AddImage(imageOverlay), audit);
		}
	}
}
