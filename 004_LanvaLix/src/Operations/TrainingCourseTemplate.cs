/*
 * Template for a training course: name, a logging phase stored as a JobType, sport, game
 * references, a paid flag, chain template, clone mode, league, competition and workflow plan id.
 */
using LanvaLix.Sport;
using System.Collections.Generic;

namespace LanvaLix.Operations
{
    public class TrainingCourseTemplate : ApiEntity
    {
        public string Name { get; set; }

        public JobType LoggingPhase { get; set; }

        public DocumentRef Sport { get; set; }

        public List<TrainingCourseGameRef> Games { get; set; }

        public bool Paid { get; set; }

        public ChainTemplateRef ChainTemplate { get; set; }

        public GameCloneMode CloneMode { get; set; }

        public MonikerRef League { get; set; }

        public MonikerRef Competition { get; set; }

        public string WorkflowPlanId { get; set; }
    }
}
