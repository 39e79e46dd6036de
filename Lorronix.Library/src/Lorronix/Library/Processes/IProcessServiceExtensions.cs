/*
 * Adds a LaunchProcess overload that supplies an empty, ordinal-keyed environment dictionary for
 * callers that set no variables.
 */
using System;
using System.Collections.Generic;

namespace Lorronix.Library.Processes;

public static class IProcessServiceExtensions
{
	public static bool LaunchProcess(this IProcessService processService, string name, string path, string arguments, bool hidden)
	{
		return processService.LaunchProcess(name, path, arguments, new Dictionary<string, string>(StringComparer.Ordinal), hidden);
	}
}
