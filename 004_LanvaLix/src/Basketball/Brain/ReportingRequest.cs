/*
 * Request for a reporting call, carrying a system prompt key, named parameters of any type and a
 * response schema.
 */
using System.Collections.Generic;

namespace LanvaLix.Basketball.Brain
{
    public class ReportingRequest
    {
        public string SystemPromptKey { get; set; }

        public Dictionary<string, object> ReportingParameters { get; set; }

        public string ResponseSchema { get; set; }
    }
}
