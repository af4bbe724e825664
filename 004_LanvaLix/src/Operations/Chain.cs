/*
 * Models a job chain as an API entity: the units of work for a game, the encoding job linked to it
 * and a copy of the template it was built from.
 */
namespace LanvaLix.Operations
{
    using System;
    using System.Collections.Generic;

    public class Chain : ApiEntity
    {
        /// <summary>
        /// Sets the three collections to empty lists so callers can add to them without a null
        /// check; UpdatedJobs has a private setter, so it stays the list created here.
        /// </summary>
        public Chain()
        {
            this.Parts = new List<Unit>();
            this.UpdatedJobs = new List<Job>();
            this.CorrelationContext = new List<CorrelationContextItem>();
        }

        public ICollection<Unit> Parts { get; set; }
        public DocumentRef Game { get; set; }
        public DocumentRef EncodingJob { get; set; }
        public ChainTemplateCopy Template { get; set; }
        public string Title { get; set; }
        public ICollection<Job> UpdatedJobs { get; private set; }
        public DateTime? DueDate { get; set; }
        public bool Abandoned { get; set; }

        public bool NewWorkflowEngine { get; set; }
        public ICollection<CorrelationContextItem> CorrelationContext { get; set; }
    }

    /// <summary>
    /// A lighter reference to a chain that carries only its abandoned flag and a template
    /// reference.
    /// </summary>
    public class ChainRef : BasicMonikerRef
    {
        public bool Abandoned { get; set; }

        public DocumentRef TemplateRef { get; set; }
    }
}
