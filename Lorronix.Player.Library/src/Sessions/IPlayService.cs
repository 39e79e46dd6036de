/*
 * Contract for a play service that exposes state flags and a start that is asynchronous and can be
 * cancelled, returning a FluentResults result.
 */
using System.Threading;
using System.Threading.Tasks;
using FluentResults;

namespace Lorronix.Player.Library.Sessions;

public interface IPlayService
{
	PlayData Data { get; }
	bool IsRunning { get; }
	bool CanStart { get; }
	bool CanStop { get; }
	void Init();
	Task<ResultBase> Start(CancellationToken cancellationToken);
}
