using System;

namespace Lorronix.Library.Content.Browser
{
    /// <summary>
    /// Implemented by a launcher that tries the OS first, then a platform command.
    /// </summary>
    public interface IBrowserProcessLauncher
    {
        /// <summary>
        /// Opens a browser to navigate to the sepcified Uri.
        /// </summary>
        void Open(Uri uri);
    }
}
