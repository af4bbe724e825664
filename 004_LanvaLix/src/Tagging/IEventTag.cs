/*
 * Tag contract combining IApiEntity and IDocument with a numeric object id, an active flag, text,
 * and game and event references; Team and User are obsolete in favour of Owner.
 */
using System;
using LanvaLix.Security;
using LanvaLix.Sport;

namespace LanvaLix.Tagging
{
    public interface IEventTag : IApiEntity, IDocument
    {
        int ObjectId { get; set; }
        bool Active { get; set; }
        string Text { get; set; }

        GameRef Game { get; set; }
        SportEventRef Event { get; set; }


        [Obsolete("Use Owner.Team instead")]
        MonikerRef Team { get; set; }


        [Obsolete("Use Owner instead")] 
        UserRef User { get; set; }

    }
}
