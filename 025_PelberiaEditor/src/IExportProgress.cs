/*
 * Progress tracker for export content that reports integer percentages and carries an Id.
 */
using System;
using Pelberia.Editor.Model.Content.Interfaces;

namespace Pelberia.Editor;

public interface IExportProgress : IProgressProvider<int, IExportContent>, IObservable<int>
{
    Guid Id { get; }
}
