/*
 * Provider for a sport named at construction; its empty Setup publishes no sport-specific values
 * to the host.
 */
using Pelberia.Editor.Model;

namespace Pelberia.Editor.Services.Sport
{
    public class GenericSportsContentProvider : SportContentProvider
    {
        public override string Sport { get; }

        public GenericSportsContentProvider(string sport)
        {
            Sport = sport;
        }

        protected override void Setup()
        {

        }
    }
}
