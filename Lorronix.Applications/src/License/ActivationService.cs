/*
 * Keeps the license token, a JWT, in step across three places: the license server, a registry
 * value on this machine, and the shared LicenseContext that the license HTTP client reads its
 * bearer token from. Update sends the assembly version to the server connection. On Ok,
 * HandleOkUpdate stores the returned token in the context and the registry, then parses it back to
 * log its Guid claim and validity window. TryToSetLocalToken puts the stored token into the
 * context only after it validates, and the query methods reread the registry through
 * GetLicenseData on every call. Most failures are logged and turned into result codes or default
 * values rather than thrown.
 */
using System;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;
using Lorronix.Applications.Storage;
using Lorronix.Library.Machine;
using LorronixLicenseServer.Security;

namespace Lorronix.Applications.License
{
    internal sealed partial class ActivationService : IActivationService
    {
        /// <summary>
        /// Registry value name used for every read, write and delete of the stored token, so all of
        /// them act on one entry.
        /// </summary>
        private const string ActivationLicenseName = "ActivationLicense";

        private readonly ILicenseExpirationService _licenseExpirationService;
        private readonly ILicenseServerConnection _licenseServerConnection;
        private readonly ILogger<ActivationService> _logger;
        private readonly IMachineDataProvider _machineDataProvider;
        private readonly IStorageService _storageService;
        /// <summary>
        /// Same options instance that the license HTTP client configuration reads, so setting Token
        /// here changes the bearer header of clients created afterwards.
        /// </summary>
        private readonly LicenseContext _licenseContext;

        public ActivationService(ILicenseExpirationService licenseExpirationService,
            ILicenseServerConnection licenseServerConnection,
            ILogger<ActivationService> logger,
            IMachineDataProvider machineDataProvider,
            IOptions<LicenseContext> licenseContextAccessor,
            IStorageService storageService)
        {
            _licenseExpirationService = licenseExpirationService;
            _licenseServerConnection = licenseServerConnection;
            _logger = logger;
            _machineDataProvider = machineDataProvider;
            _storageService = storageService;
            _licenseContext = licenseContextAccessor.Value;
        }

        private static string GetApplicationVersion()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            // Revision is not appended to the version.
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(version.Major)
                .Append('.')
                .Append(version.Minor)
                .Append('.')
                .Append(version.Build);

            return stringBuilder.ToString();
        }

        public async Task<ActivationResultCode> Update(CancellationToken cancellationToken)
        {
            _logger.LogInformation("Trying to update license");

            // Every exception is caught and reported as UnexpectedError, including
            // OperationCanceledException from the token, so callers never see cancellation as an
            // exception.
            try
            {
                var version = GetApplicationVersion();
                var result = await _licenseServerConnection.Update(version, string.Empty, cancellationToken);
                if (result.Code == ActivationResultCode.Ok)
                {
                    // An Ok from the server can still end as UnexpectedError if storing or parsing
                    // the token fails in HandleOkUpdate.
                    return await HandleOkUpdate(result);
                }

                _logger.LogError("Error updating license: [ResultCode = {ResultCode}]", result.Code);
                // Any non-Ok code from the server is passed back unchanged after logging.
                return result.Code;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error updating license");
                return ActivationResultCode.UnexpectedError;
            }
        }

        public async Task<string> GetLicenseGuid(CancellationToken cancellationToken)
        {
            // Exceptions from the claim lookup are caught by GetLicenseData, so a missing or
            // unreadable license gives null.
            return await GetLicenseData(token => token.GetClaim("Guid").Value);
        }

        public async Task<DateTime?> GetLicenseExpirationDate(CancellationToken cancellationToken)
        {
            // ValidTo comes from the stored token, not the context; the nullable result is null
            // when no token can be read.
            var result = await GetLicenseData(token => token.ValidTo);

            return result;
        }

        public async Task TryToSetLocalToken(CancellationToken cancellationToken)
        {
            try
            {
                // A missing or empty value leaves _licenseContext.Token as it was.
                var license = _storageService.GetRegistryValue<string>(ActivationLicenseName);
                if (!string.IsNullOrEmpty(license))
                {
                    var validationResult = await ActivationData.Validate(license);
                    if (!validationResult.IsValid)
                    {
                        // This throw only jumps to the empty catch below, so an invalid stored
                        // token is skipped silently and never reaches the context.
                        throw validationResult.Exception;
                    }

                    // Token is set only after validation passes, so this path never hands the HTTP
                    // client an unvalidated stored token.
                    _licenseContext.Token = license;
                }
            }
            catch
            {
                // Ignored
            }
        }

        public async Task DeleteLocalLicense(CancellationToken cancellationToken)
        {
            // The Guid is read first because GetLicenseGuid reads the registry value that the next
            // line removes; read afterwards, it would log null.
            var guid = await GetLicenseGuid(cancellationToken);
            // Only the stored copy is removed; _licenseContext.Token keeps its current value.
            _storageService.DeleteRegistryValue(ActivationLicenseName);
            _logger.LogInformation("Local license deleted: [Guid = {Guid}]", guid);
        }

        private async Task<ActivationResultCode> HandleOkActivation(ActivationResult result)
        {
            try
            {
                // The context is set before the registry write and before parsing, so if either
                // fails the method returns UnexpectedError while the context, and possibly the
                // registry, already holds the new token.
                _licenseContext.Token = result.Token;
                _storageService.SetRegistryValue(ActivationLicenseName, result.Token);

                var activationData = await ActivationData.Read(result.Token);
                _logger.LogInformation(
                    "License successfully activated: [Guid = {Guid}] [Valid From UTC = {ValidFromUtc}] [Valid To UTC = {ValidToUtc}]",
                    activationData.GetClaim("Guid").Value,
                    activationData.ValidFrom,
                    activationData.ValidTo);

                return ActivationResultCode.Ok;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error updating local license");
                return ActivationResultCode.UnexpectedError;
            }
        }

        private async Task<ActivationResultCode> HandleOkUpdate(ActivationResult result)
        {
            try
            {
                // Same order as HandleOkActivation: context, then registry, then read-back for
                // logging. A failure after the first step still leaves the new token in the
                // context.
                _licenseContext.Token = result.Token;
                _storageService.SetRegistryValue(ActivationLicenseName, result.Token);

                var activationData = await ActivationData.Read(result.Token);
                _logger.LogInformation(
                    "License successfully updated: [Guid = {Guid}] [Valid From UTC = {ValidFromUtc}] [Valid To UTC = {ValidToUtc}]",
                    activationData.GetClaim("Guid").Value,
                    activationData.ValidFrom,
                    activationData.ValidTo);

                return ActivationResultCode.Ok;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error updating local license");
                return ActivationResultCode.UnexpectedError;
            }
        }

        /// <summary>
        /// Accepts the license when the machine ids match exactly (ordinal, case-sensitive).
        /// Failing that, it accepts them when they match after the provider strips the program path
        /// from both. localMachineId must be non-null because Equals is called on it.
        /// </summary>
        private bool CheckMachineId(string localMachineId, string licenseMachineId)
        {
            _logger.LogTrace("Local machine id: {LocalMachineId}", localMachineId);
            _logger.LogTrace("License machine id: {LicenseMachineId}", licenseMachineId);

            if (!localMachineId.Equals(licenseMachineId, StringComparison.Ordinal))
            {
                _logger.LogWarning("Machine id values do not match");
                var machineIdWithoutProgramPath = _machineDataProvider.RemoveProgramPathFromMachineId(localMachineId);
                // An empty or null license id becomes null, and Equals(null) is false, so such a
                // license never passes the second comparison.
                string licenseMachineIdWithoutProgramPath = !string.IsNullOrEmpty(licenseMachineId)
                    ? _machineDataProvider.RemoveProgramPathFromMachineId(licenseMachineId)
                    : null;
                var isValid = machineIdWithoutProgramPath.Equals(licenseMachineIdWithoutProgramPath, StringComparison.Ordinal);
                if (!isValid)
                {
                    _logger.LogWarning("Machine id values do not match (excluding program path)");
                }
                return isValid;
            }

            return true;
        }

        /// <summary>
        /// Shared reader for the license queries: rereads the registry on each call rather than
        /// using _licenseContext.Token, parses the value with ActivationData.Read and applies the
        /// callback. Any exception from these steps is logged and yields default(T), which is null
        /// for string and DateTime?.
        /// </summary>
        private async Task<T> GetLicenseData<T>(Func<JsonWebToken, T> callback)
        {
            try
            {
                var token = _storageService.GetRegistryValue<string>(ActivationLicenseName);
                var activationData = await ActivationData.Read(token);

                return callback.Invoke(activationData);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving license data");
                return default;
            }
        }
    }
}
