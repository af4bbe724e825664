using Pelberia.Baseball.Model;
using Pelberia.Baseball.Model.Base;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Baseball.Resources.Model;

namespace Pelberia.Tests.BaseballViews;

// The baseball string resources are embedded under the names their resource classes read.
public class BaseballResourcesTests
{
    [Fact]
    public void Resource_classes_find_their_strings()
    {
        Assert.Equal("About Synergy", Master.AboutSynergy);

        // As App registers the shared resources at its start.
        SharedResourcesManager.HandAbbr = HandAbbr.ResourceManager;
        Assert.Equal("L", Hand.Left.GetAbbreviation());
    }

    // The busy text a play's video view shows while it opens (it threw, closing the program).
    [Fact]
    public void The_controls_resources_find_the_busy_text() => Assert.Equal("Please wait", Pelberia.Controls.Resources.Resources.PleaseWait);
}
