/*
 * Plain settable holder for one update's version, address, arguments and size.
 */
using System;

namespace Lorronix.Applications.Updates;

public class ApplicationData
{
    public string? Version { get; set; }
    public Uri? Url { get; set; }
    public string? Arguments { get; set; }
    public long Size { get; set; }
}
