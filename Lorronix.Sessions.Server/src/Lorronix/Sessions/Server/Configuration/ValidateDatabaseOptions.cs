using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Options;

namespace Lorronix.Sessions.Server.Configuration;

[OptionsValidator]
internal sealed partial class ValidateDatabaseOptions : IValidateOptions<DatabaseOptions>;
