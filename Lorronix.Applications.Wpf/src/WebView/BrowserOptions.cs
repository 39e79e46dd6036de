/*
 * Settings read when a browser view builds its WebView2 environment: origins treated as secure
 * despite being insecure, and single sign-on with the OS account.
 */
using System.Collections.Generic;

namespace Lorronix.Applications.Wpf.WebView;

public class BrowserOptions
{
    public IList<string> AllowedInsecureOrigins { get; set; } = new List<string>();
    public bool AllowSingleSignOnUsingOSPrimaryAccount { get; set; }
}
