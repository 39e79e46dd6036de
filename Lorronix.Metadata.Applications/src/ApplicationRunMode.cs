/*
 * Describes one launch option for an application: display names keyed by string, a target
 * application and its arguments.
 */
using System.Collections.Generic;

namespace Lorronix.Metadata.Applications
{
    public class ApplicationRunMode
    {
        public IDictionary<string, string> DisplayName { get; set; }

        public string TargetApplication { get; set; }

        public string Arguments { get; set; }

        public ApplicationRunMode()
        {

        }
    }
}
