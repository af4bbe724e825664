/*
 * Carries the inputs for creating a job chain for a game from a template id, plus the settings for
 * an encoding job: handler type, arguments, assignee, initial status and an asset id.
 */
namespace LanvaLix.Operations
{
    using System;
    using Security;

    public class CreateJobChainCommand
    {
        /// <summary>
        /// Sets the encoding job status to JobStatus.New and turns the service account flag off;
        /// PreventDuplicateChainTemplateCreation stays false here, unlike the template's default of
        /// true.
        /// </summary>
        public CreateJobChainCommand()
        {
            this.InitialEncodingJobStatus = JobStatus.New;
            this.UseServiceAccount = false;
        }

        public DocumentRef Datacenter { get; set; }
        public DocumentRef Server { get; set; }
        public DocumentRef Game { get; set; }
        public string TemplateId { get; set; }
        public JobHandlerType? EncodingJobHandlerType { get; set; }
        public object EncodingJobArgs { get; set; }
        public DateTime? DueDate { get; set; }
        public UserRef EncodingJobAssignee { get; set; }
        public JobStatus InitialEncodingJobStatus { get; set; }
        public bool PreventDuplicateChainTemplateCreation { get; set; }
        public string AssetId { get; set; }
        public bool UseServiceAccount { get; set; }
    }
}
