using LanvaLix.Operations;
using LanvaLix.Sport;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaLix.Operations
{
    /// <summary>
    /// Represents a Unit containing Jobs.
    /// A unit is NOT a Part of the Template
    /// </summary>
    public class Unit
    {
        /// <summary>
        /// JobRefs starts empty, so HasJob works without a null check until someone assigns null.
        /// </summary>
        public Unit()
        {
            JobRefs = new List<DocumentRef>();
        }

        /// <summary>
        /// UnitNumber
        /// Template instructions define in how many units a template is partitioned
        /// </summary>
        public int Number { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// A Unit contains jobs.
        /// These are usually supplied on template execution
        /// </summary>
        public ICollection<DocumentRef> JobRefs { get; set; }

        /// <summary>
        /// Added jobs are kept apart from JobRefs; Add never touches JobRefs.
        /// </summary>
        private List<Job> jobs = new List<Job>();

        /// <summary>
        /// Returns the live list, not a copy, so callers can add to it without the duplicate check.
        /// </summary>
        public List<Job> Jobs()
        {
            return jobs;
        }

        /// <summary>
        /// Checks JobRefs by Id, not the list filled by Add, so a job added with Add is not found
        /// here unless it is also in JobRefs.
        /// </summary>
        public bool HasJob(Job job)
        {
            return JobRefs.Any(x => x.Id == job.Id);
        }

        /// <summary>
        /// Jobs are unique by Id. A duplicate throws ArgumentException unless ignoreDuplicateJobs
        /// is true; then it is skipped and the first job added stays.
        /// </summary>
        public void Add(Job job, bool ignoreDuplicateJobs = false)
        {
            var jobFound = jobs.Any(j => j.Id == job.Id);

            if (jobFound && !ignoreDuplicateJobs)
            {
                throw new ArgumentException("Job already exists in this part", nameof(job));
            }

            if (!jobFound)
            {
                jobs.Add(job);
            }
        }
    }
}
