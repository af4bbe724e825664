/*
 * Callback signature passing a list of ViewLayout values, one for each view.
 */
using System.Collections.Generic;

namespace Pelberia.VideoPlayer.Core
{
    public delegate void MultiViewLayoutChangedDelegate(List<ViewLayout> layouts);
}
