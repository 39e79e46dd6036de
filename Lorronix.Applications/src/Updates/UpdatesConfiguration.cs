/*
 * Updater settings: an Enabled flag, plus Url and InfoEndpoint marked [Required] for
 * data-annotation validation; Updater reads InfoEndpoint.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Applications.Updates
{
    public class UpdatesConfiguration
    {
        public bool Enabled { get; set; }

        [Required]
        public Uri Url { get; set; }

        [Required]
        public string InfoEndpoint { get; set; }
    }
}
