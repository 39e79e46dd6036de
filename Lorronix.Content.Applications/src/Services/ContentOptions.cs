/*
 * Holds the required content service Url, bound from configuration.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Content.Applications.Services
{
    public class ContentOptions
    {
        [Required]
        public Uri? Url { get; set; }
    }
}
