/*
 * Asks the browser view to execute the given JavaScript in its current page; the script's result
 * is discarded.
 */
using System.Diagnostics.CodeAnalysis;

namespace Lorronix.Applications.Wpf.WebView;

[ExcludeFromCodeCoverage]
public class BrowserRunScriptMessage
{
    public string Script { get; }
    public BrowserRunScriptMessage(string script)
    {
        this.Script = script;
    }
}
