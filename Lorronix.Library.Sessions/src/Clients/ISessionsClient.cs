using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Lorronix.Library.Sessions.Clients
{
	/// <summary>
	/// Sessions REST API
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("NSwag", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
	public interface ISessionsClient
	{
		/// <remarks>
		/// This operation also returns all public sessions.
		/// </remarks>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<SessionModel>> GetAllAsync();

		/// <remarks>
		/// This operation also returns all public sessions.
		/// </remarks>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<SessionModel>> GetAllAsync(System.Threading.CancellationToken cancellationToken);

		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<SessionCreateResponseModel> PostAsync(string x_Lorronix_Version, SessionCreateRequestModel body);

		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<SessionCreateResponseModel> PostAsync(string x_Lorronix_Version, SessionCreateRequestModel body, System.Threading.CancellationToken cancellationToken);

		/// <summary>
		/// Delete all sessions
		/// </summary>
		/// <remarks>
		/// <br />
		/// Delete all the sessions created by the User.
		/// <br />
		/// The ADMIN Users can delete all the sessions, not just the ones created by them.
		/// </remarks>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task DeleteAllAsync();

		/// <summary>
		/// Delete all sessions
		/// </summary>
		/// <remarks>
		/// <br />
		/// Delete all the sessions created by the User.
		/// <br />
		/// The ADMIN Users can delete all the sessions, not just the ones created by them.
		/// </remarks>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task DeleteAllAsync(System.Threading.CancellationToken cancellationToken);

		/// <summary>
		/// Get the data of the selected session.
		/// </summary>
		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<SessionModel> GetAsync(string sessionId, string x_Lorronix_Version);

		/// <summary>
		/// Get the data of the selected session.
		/// </summary>
		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<SessionModel> GetAsync(string sessionId, string x_Lorronix_Version, System.Threading.CancellationToken cancellationToken);

		/// <summary>
		/// Delete a session
		/// </summary>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task DeleteAsync(string sessionId);

		/// <summary>
		/// Delete a session
		/// </summary>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task DeleteAsync(string sessionId, System.Threading.CancellationToken cancellationToken);

		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task PutAsync(string sessionId, string x_Lorronix_Version, SessionUpdateRequestModel body);

		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task PutAsync(string sessionId, string x_Lorronix_Version, SessionUpdateRequestModel body, System.Threading.CancellationToken cancellationToken);

	}
}
