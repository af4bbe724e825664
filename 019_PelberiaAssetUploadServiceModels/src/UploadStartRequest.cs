/*
 * Starts an upload from a source string of at least three characters.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Pelberia.Asset.UploadService.Models
{
    public class UploadStartRequest
    {
        [Required]
        [MinLength(3)]
        public string Source { get; set; }

        /// <summary>
        /// Marked obsolete, so any code that sets or reads it gets a build warning.
        /// </summary>
        [Obsolete]
        public string Destination { get; set; }
    }
}
