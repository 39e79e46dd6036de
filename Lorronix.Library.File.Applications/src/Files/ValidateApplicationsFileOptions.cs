namespace Lorronix.Library.File.Applications.Files;

[Microsoft.Extensions.Options.OptionsValidator]
internal sealed partial class ValidateApplicationsFileOptions : Microsoft.Extensions.Options.IValidateOptions<ApplicationsFileOptions>
{
}
