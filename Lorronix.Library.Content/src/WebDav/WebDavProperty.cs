namespace Lorronix.Library.Content.WebDav;

/// <summary>
/// A WebDAV property name: its XML namespace and local name. Value equality lets it key lookups.
/// </summary>
public sealed record WebDavProperty(string Namespace, string Name);
