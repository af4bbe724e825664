/*
 * Defines job chain templates and the condition language their parts use. A template lists
 * numbered parts. Each part names the jobs to create, given as ordered job type and status pairs,
 * and lists the states that mark it activated or completed and the states to apply afterwards.
 * ChainTemplateCopy carries a template's settings with the richer UnitTemplate parts. UnitTemplate
 * adds failure lists, operator-based unit conditions, keyed evaluations and triggers to the plain
 * state lists.
 */
using System.Collections.Generic;
using LanvaLix.Sport;

namespace LanvaLix.Operations
{
    public class JobChainTemplate : ApiEntity
    {
        public string Title { get; set; }

        public MonikerRef Sport { get; set; }
        
        public IEnumerable<JobChainPartTemplate> Parts { get; set; }

        /// <summary>
        /// Defaults to true, so an object created without assigning this flag has it switched on.
        /// </summary>
        public bool PreventDuplicateChainTemplateCreation { get; set; } = true;

        public bool IsTrainingTemplate { get; set; }

        public bool EnforceOnlyOnceProcessing { get; set; }

        public bool QaVerboseActionOutput { get; set; }


        /// <summary>
        /// Nullable, so a template can leave the deadline calculation unset; ChainTemplateCopy has
        /// the same nullable field.
        /// </summary>
        public GameDeadlineCalculationType? GameDeadlineCalculationType { get; set; }

    }

    public class JobChainPartTemplate
    {
        public int Number { get; set; }

        public string Title { get; set; }

        public IEnumerable<JobStateOrdered> Jobs { get; set; }

        public IEnumerable<JobState> ActivatedCondition { get; set; }
        
        public IEnumerable<JobState> CompletedCondition { get; set; }
        
        public IEnumerable<JobState> CompletedAction { get; set; }
    }

    /// <summary>
    /// One job type and status pair, the element of the condition and action lists in these
    /// templates.
    /// </summary>
    public class JobState
    {
        public JobType Type { get; set; }

        public JobStatus Status { get; set; }

    }

    /// <summary>
    /// Adds an Order to a job state for the Jobs lists of parts and unit templates.
    /// </summary>
    public class JobStateOrdered : JobState
    {
        public int Order { get; set; }
    }

    /// <summary>
    /// Derives from DocumentRef, so it can point at a template document while also holding its
    /// title, sport, flags and parts; its Parts are UnitTemplate entries, not JobChainPartTemplate.
    /// </summary>
    public class ChainTemplateCopy : DocumentRef
    {
        public string Title { get; set; }

        public MonikerRef Sport { get; set; }

        public IEnumerable<UnitTemplate> Parts { get; set; }

        public bool EnforceOnlyOnceProcessing { get; set; }

        public bool QaVerboseActionOutput { get; set; }

        public GameDeadlineCalculationType? GameDeadlineCalculationType { get; set; }
    }

    /// <summary>
    /// Pairs an operator with the job states it is applied to.
    /// </summary>
    public class UnitStateEvalDefinition
    {
        public UnitEvalOperator Operator { get; set; }
        public IEnumerable<JobState> States { get; set; }
    }

    /// <summary>
    /// Groups JobStateDefinition entries under an identifier; unlike UnitStateEvalDefinition, its
    /// operator is a plain string, not an enum.
    /// </summary>
    public class JobStateEvalDefinition
    {
        public string EvalIdentifier { get; set; }
        public string EvalOperator { get; set; }
        public IEnumerable<JobStateDefinition> Evals { get; set; }
    }

    /// <summary>
    /// Links a string Value to two sets of job states: the condition states and the states listed
    /// with them.
    /// </summary>
    public class JobStateDefinition
    {
        public string Value { get; set; }
        public IEnumerable<JobState> JobStateConditions { get; set; }
        public IEnumerable<JobState> States { get; set; }
    }

    /// <summary>
    /// Combines unit-level conditions with keyed job-state actions in one trigger.
    /// </summary>
    public class UnitTrigger
    {
        public IEnumerable<UnitStateEvalDefinition> Conditions{ get; set; }
        public IEnumerable<JobStateEvalDefinition> Actions { get; set; }
    }


    /// <summary>
    /// The part shape used in chain copies; it repeats JobChainPartTemplate's fields and adds a
    /// flag to skip automatic job creation, failure lists, extended actions, unit conditions and
    /// triggers.
    /// </summary>
    public class UnitTemplate
    {
        public int Number { get; set; }

        public string Title { get; set; }

        public bool NoAutomaticJobCreation { get; set; }

        public IEnumerable<JobStateOrdered> Jobs { get; set; }

        public IEnumerable<JobState> ActivatedCondition { get; set; }

        public IEnumerable<JobState> CompletedCondition { get; set; }
        
        public IEnumerable<JobState> CompletedAction { get; set; }


        public IEnumerable<JobState> FailedCondition { get; set; }

        public IEnumerable<JobState> FailedAction { get; set; }

        public IEnumerable<JobStateEvalDefinition> ExtendedCompletedAction { get; set; }

        public IEnumerable<JobStateEvalDefinition> ExtendedFailedAction { get; set; }

        public IEnumerable<UnitStateEvalDefinition> UnitActivatedCondition { get; set; }

        public IEnumerable<UnitStateEvalDefinition> UnitCompletedCondition { get; set; }

        public IEnumerable<UnitStateEvalDefinition> UnitFailedCondition { get; set; }

        public IEnumerable<UnitTrigger> UnitTriggers { get; set; }
    }

    public class ChainTemplateRef : BasicMonikerRef
    {
        public MonikerRef Sport { get; set; }

        public bool IsTrainingTemplate { get; set; }
    }
}
