/*
 * Name and size of an application that needs downloading.
 */
namespace Lorronix.Applications.Content;

public class ApplicationDownloadData
{
    public required IDictionary<string, string> Name { get; init; }
    public required long Size { get; init; }
}
