using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.Options;

#pragma warning disable
namespace Lorronix.Library.Cache;

/// <summary>
/// Validates <see cref="CacheOptions"/> at runtime.
/// </summary>
[OptionsValidator]
internal sealed partial class ValidateCacheOptions : IValidateOptions<CacheOptions>;
