/*
 * Exposes a settable, nullable SignalR hub caller context that other code can read or assign.
 */
using Microsoft.AspNetCore.SignalR;
namespace Lorronix.Library.Services.SignalR;

public interface IHubCallerContextAccessor
{
	HubCallerContext? HubCallerContext { get; set; }
}
