using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Options;
using Lorronix.Library.Content.Nextcloud;

namespace Lorronix.Library.Content;

[OptionsValidator]
internal sealed partial class ValidateNextcloudOptions : IValidateOptions<NextcloudOptions>
{
}
