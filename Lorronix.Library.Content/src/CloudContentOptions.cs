using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Lorronix.Library.Content
{
    /// <summary>
    /// Represents the options required to configure the CloudContent collection.
    /// </summary>
    public class CloudContentOptions
    {
        #region Public Properties

        /// <summary>
        /// Root-level domain url for Cloud-based content.
        /// </summary>
        [Required]
        public Uri Url { get; set; }

        /// <summary>
        /// Global relative path for Cloud-based content to be listed. Multiple paths can be set.
        /// </summary>
        [Required]
        public IList<string> Folder { get; set; } = [];

        #endregion
    }
}
