/*
 * Extends a clip incident so that selecting it on the timeline carries the selection to related
 * incidents that share its Id. On whole-clip rows it syncs the other whole-clip incidents, for
 * Pelberia clips it syncs a sibling list, and for other clips it pushes the selection down to the
 * direct child rows. Peers are updated through a setter that bypasses the override, so the change
 * does not bounce back.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Pelberia.Client.Controls.Timeline;
using Pelberia.Client.Controls.Timeline.ViewModels;
using Pelberia.Data;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.ViewModel.Panels;
using Pelberia.Editor.ViewModel.Panels.Timeline;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Timeline
{
	public class TimelineClipIncidentViewModel : CustomerClipIncidentViewModel
	{
		private readonly TimelineViewModel _timeline;
		private readonly CustomerClipRowBaseViewModel _clip;

		/// <summary>
		/// This is set from outside the class, and while it is null, sibling propagation does
		/// nothing.
		/// </summary>
		public List<TimelineClipIncidentViewModel> SiblingPelberiaIncidents { get; set; }

		/// <summary>
		/// The new value is always stored first; propagation then takes exactly one path:
		/// whole-clip rows, siblings for Pelberia clips, or child rows otherwise.
		/// </summary>
		public override bool IsSelected
		{
			get { return base.IsSelected; }
			set
			{
				var changed = base.IsSelected != value;
				base.IsSelected = value;
				if (GroupRow is IWholeClipSelectionRow)
				{
					// Propagating only on an actual change keeps repeated sets of the same value
					// from rescanning every timeline incident.
					if (changed)
					{
						UpdateWholeClipSelection(value);
					}
					return;
				}
				//Pelberia events are bound to the same eventtag and need special handling
				if (_clip.GetModel().IsPelberiaClip)
				{
					UpdateSiblingsSelection(value);
				}
				else
				{
					UpdateChildSelection(value);
				}
			}
		}

		internal TimelineClipIncidentViewModel(TimelineViewModel timeline, CustomerClipRowBaseViewModel clip,
			RowViewModel groupRow, Func<CustomerClipState, CustomerClipTooltipData> getToolTipData, EventTag sourceTag)
			: base(clip, groupRow, getToolTipData)
		{
			_timeline = timeline;
			_clip = clip;
			SourceTag = sourceTag;
		}

		public EventTag SourceTag { get; }

		private void UpdateChildSelection(bool isSelected)
		{
			if (!GroupRow.HasChildRows)
			{
				return;
			}
			foreach (var child in _timeline.GetDirectChildRows(GroupRow))
			{
				// For child incidents of this type, setting IsSelected runs the override again, so
				// the selection can cascade into deeper child rows.
				foreach (var inc in child.Incidents.Where(i => i.Id == Id))
					inc.IsSelected = isSelected;
			}
		}

		private void UpdateWholeClipSelection(bool isSelected)
		{
			foreach (var wholeClip in _timeline.Incidents.OfType<CustomerClipIncidentViewModel>())
			{
				if (ReferenceEquals(wholeClip, this))
					continue;
				if (wholeClip.Id != Id)
					continue;
				if (wholeClip is TimelineClipIncidentViewModel tvm)
					tvm.SetIsSelectedWithoutPropagation(isSelected);
				else
					wholeClip.IsSelected = isSelected;
			}
		}

		private void UpdateSiblingsSelection(bool isSelected)
		{
			// Siblings are updated only for a sport event tag, or on a category row that has a
			// descendant incident with the same Id whose source is a sport event tag.
			if (!(SourceTag is SportEventTag) && !(GroupRow is ICategoryRow))
				return;

			if (GroupRow is ICategoryRow)
			{
				if (!_timeline.GetAllChildRows(GroupRow).SelectMany(r => r.Incidents.OfType<TimelineClipIncidentViewModel>()).Any(i => i.Id == Id && i.SourceTag is SportEventTag))
					return;
			}
			foreach (var inc in SiblingPelberiaIncidents ?? Enumerable.Empty<TimelineClipIncidentViewModel>())
			{
				inc.SetIsSelectedWithoutPropagation(isSelected);
			}
		}

		/// <summary>
		/// This writes the base value directly, so a peer updated here does not start its own
		/// propagation.
		/// </summary>
		private void SetIsSelectedWithoutPropagation(bool newValue)
		{
			base.IsSelected = newValue;
		}
	}
}
