/*
 * Adds a Create overload that supplies an empty, ordinal-keyed environment dictionary for callers
 * that set no variables.
 */
using System;
using System.Collections.Generic;

namespace Lorronix.Library.Processes;

public static class IProcessFactoryExtensions
{
	public static IProcess Create(this IProcessFactory processFactory, string path, string arguments, bool hidden, bool hasGui)
	{
		return processFactory.Create(path, arguments, new Dictionary<string, string>(StringComparer.Ordinal), hidden, hasGui);
	}
}
