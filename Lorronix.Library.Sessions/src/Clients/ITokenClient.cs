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
	public interface ITokenClient
	{
		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<string> AuthAsync(LoginViewModel body);

		/// <returns>Success</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<string> AuthAsync(LoginViewModel body, System.Threading.CancellationToken cancellationToken);

	}
}
