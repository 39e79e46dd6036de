using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Options;

namespace Lorronix.Library.File.Scenes.Files;

[OptionsValidator]
internal sealed partial class ValidateScenesFileOptions : IValidateOptions<ScenesFileOptions>;
