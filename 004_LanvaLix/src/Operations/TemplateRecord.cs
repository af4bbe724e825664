/*
 * A template row held entirely as strings: number, unit, jobs, and condition and action texts for
 * activation, completion and failure.
 */
namespace LanvaLix.Operations
{
    public class TemplateRecord
    {
        public string Number { get; set; }
        public string Unit { get; set; }
        public string Jobs { get; set; }
        public string ActivatedCondition { get; set; }
        public string CompletedCondition { get; set; }
        public string CompletedAction { get; set; }
        public string FailedCondition { get; set; }
        public string FailedAction { get; set; }
    }
}
