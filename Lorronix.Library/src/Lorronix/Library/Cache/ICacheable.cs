namespace Lorronix.Library.Cache;

/// <summary>
/// Defines a cacheable item.
/// </summary>
public interface ICacheable
{
	/// <summary>
	/// Gets the relative path URL to Server Address.
	/// </summary>
	string RelativePath { get; }

	/// <summary>
	/// Gets or sets Unix Timestamp of last storage interaction. Values below 0 and above <see cref="DateTime"/>.MaxValue are not supported.
	/// </summary>
	ulong Timestamp { get; set; }
}
