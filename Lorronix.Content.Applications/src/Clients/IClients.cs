using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Threading.Tasks;

namespace Lorronix.Content.Applications.Clients;

[GeneratedCode("NSwag", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
public interface IApplicationsClient
{
    System.Threading.Tasks.Task<System.Collections.Generic.ICollection<ApplicationModel>> GetAllAsync(bool? includeFiles, bool? includeShares, bool? includeIdentity, bool? includeCapabilities);

    System.Threading.Tasks.Task<System.Collections.Generic.ICollection<ApplicationModel>> GetAllAsync(bool? includeFiles, bool? includeShares, bool? includeIdentity, bool? includeCapabilities, System.Threading.CancellationToken cancellationToken);
}

[GeneratedCode("NSwag", "14.7.1.0 (NJsonSchema v11.6.1.0 (Newtonsoft.Json v13.0.0.0))")]
public interface IApplicationFilesClient
{
    System.Threading.Tasks.Task<ApplicationFileModel> PostAsync(ApplicationFileCreateRequestModel body);

    System.Threading.Tasks.Task<ApplicationFileModel> PostAsync(ApplicationFileCreateRequestModel body, System.Threading.CancellationToken cancellationToken);

    System.Threading.Tasks.Task PutAsync(int id, ApplicationFileUpdateRequestModel body);

    System.Threading.Tasks.Task PutAsync(int id, ApplicationFileUpdateRequestModel body, System.Threading.CancellationToken cancellationToken);
}
