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
}
