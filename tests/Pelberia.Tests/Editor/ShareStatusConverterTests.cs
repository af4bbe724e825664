/*
 * Checks the tooltip text that ShareStatusToShareStatusInfoConverter gives for each share status
 * when asked with its ParameterTooltip parameter.
 */
using System.Globalization;
using Avalonia.Headless.XUnit;
using Pelberia.Data;
using Pelberia.Editor.View.ValueConverters;

namespace Pelberia.Tests.Editor;

public class ShareStatusConverterTests
{
    [AvaloniaFact]
    public void An_edit_shared_read_only_tells_viewers_from_editors_and_owner_from_guest()
    {
        var converter = new ShareStatusToShareStatusInfoConverter();
        // Local helper that passes the tooltip parameter and the invariant culture. The result is
        // cast to string? because ShareStatus.None gives null.
        string? Tooltip(ShareStatus status) => (string?)converter.Convert(status, typeof(string), ShareStatusToShareStatusInfoConverter.ParameterTooltip, CultureInfo.InvariantCulture);

        Assert.Equal("You are sharing for Viewers only", Tooltip(ShareStatus.SharingReadOnly));
        Assert.Equal("You are sharing for Editors", Tooltip(ShareStatus.SharingReadWrite));
        Assert.Equal("Shared with you as Read-Only", Tooltip(ShareStatus.SharedReadOnly));
        Assert.Null(Tooltip(ShareStatus.None));
    }
}
