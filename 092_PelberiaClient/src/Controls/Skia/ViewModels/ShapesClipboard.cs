/*
 * Keeps a snapshot of copied shapes, taken by SetSnapshot, and replays it into a clipboard client
 * either as whole shapes or as one shape's configuration. Until SetSnapshot runs, CanPaste and
 * CanPasteAppearance are both false and pasting does nothing. Pasting into the same client that
 * took the snapshot duplicates the copied shapes that client still contains. Otherwise the stored
 * pairs are filtered so that only links whose two endpoints are both copied are kept.
 */
using ReactiveUI;
using Pelberia.Client.Skia.Shapes.Abstraction;
using Pelberia.Client.Skia.Shapes.Abstraction.Link;
using Pelberia.Client.Skia.Shapes.Interfaces;

namespace Pelberia.Client.Controls.Skia.ViewModels;

public sealed class ShapesClipboard : ReactiveObject, IShapesClipboard, ITaggingShapesClipboard, ITextOverlayShapesClipboard
{
    private List<(IShape LinkShape, IShape NodeShape)>? _allShapes;
    private List<Guid>? _selectedShapeIds;
    private IShapeClipboardClient? _shapeClipboardClient;
    private IShape[]? _copiedShapes;

    public bool CanPaste => _selectedShapeIds?.Any() ?? false;
    public bool CanPasteAppearance => _selectedShapeIds?.Count == 1;

    public void SetSnapshot(IShapeClipboardClient shapeClipboardClient, IEnumerable<IShape> selectedShapes, List<(IShape LinkShape, IShape NodeShape)> allShapes)
    {
        _shapeClipboardClient = shapeClipboardClient;
        // Shapes with copying disabled are dropped here, so they count toward neither paste check.
        _copiedShapes = selectedShapes.Where(s => s.IsCopyEnabled).ToArray();
        _selectedShapeIds = _copiedShapes.Select(s => s.Id).ToList();
        _allShapes = allShapes;
        this.RaisePropertyChanged(nameof(CanPaste));
        this.RaisePropertyChanged(nameof(CanPasteAppearance));
    }

    public void PasteShapes(IShapeClipboardClient shapeClipboardClient)
    {
        bool shapeCopied = false;
        var sameClientCopiedShapes = _shapeClipboardClient == shapeClipboardClient
            ? _copiedShapes?.Where(shapeClipboardClient.ContainsShape).ToList() ?? []
            : [];
        if (sameClientCopiedShapes.Any())
        {
            shapeClipboardClient.DoDuplicate(sameClientCopiedShapes);
            shapeCopied = true;
        }
        else if (CanPaste)
        {
            shapeClipboardClient.AddDuplicates(GetPastedShapes());
            shapeCopied = true;
        }

        if (shapeCopied)
        {
            shapeClipboardClient.DoCopyCurrentShape();
        }
    }

    private IEnumerable<IShape> GetPastedShapes()
    {
        if (!CanPaste)
        {
            return [];
        }

        var shapeIdsToPaste = new HashSet<Guid>(_selectedShapeIds!);
        foreach (var p in _allShapes!)
        {
            // For example, with A and B copied, a link from A to B joins the set, while a link
            // from A to C is removed and its paired NodeShape is detached from both endpoints'
            // Links.
            if (p.LinkShape is ILinkShape linkShape)
            {
                if (shapeIdsToPaste.Contains(linkShape.FromShape.Id) && shapeIdsToPaste.Contains(linkShape.ToShape.Id))
                {
                    shapeIdsToPaste.Add(linkShape.Id);
                }
                else
                {
                    shapeIdsToPaste.Remove(linkShape.Id);
                    // The cast assumes the paired NodeShape is a link whenever LinkShape is one.
                    var tempLinkShape = (ILinkShape)p.NodeShape;
                    tempLinkShape.LinkConfiguration().RemoveIdsFromShapeConfigs();
                    tempLinkShape.FromShape.Links.Remove(tempLinkShape);
                    tempLinkShape.ToShape.Links.Remove(tempLinkShape);
                }
            }
        }

        return _allShapes.Where(p => shapeIdsToPaste.Contains(p.LinkShape.Id)).Select(x => x.NodeShape).ToList();
    }

    public void PasteAppearance(IShapeClipboardClient shapeClipboardClient)
    {
        var shapeConfiguration = GetPastedShapeConfiguration();
        if (shapeConfiguration is null)
        {
            return;
        }

        shapeClipboardClient.DoPasteAppearance(shapeConfiguration);
    }

    private IShapeConfiguration? GetPastedShapeConfiguration()
    {
        return CanPasteAppearance
            ? _allShapes!.FirstOrDefault(x => x.LinkShape.Id == _selectedShapeIds![0]).NodeShape?.Configuration
            : null;
    }
}
