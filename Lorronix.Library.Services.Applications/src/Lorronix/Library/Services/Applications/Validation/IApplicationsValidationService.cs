namespace Lorronix.Library.Services.Applications.Validation
{
    using System.Collections.Generic;
    using FluentResults;

    /// <summary>
    /// Finds installed applications that share an identifier and short version, and lists the
    /// copies of a single application.
    /// </summary>
    public interface IApplicationsValidationService
    {
        /// <summary>
        /// Validate if there are duplicated applications
        /// </summary>
        /// <returns><see cref="DuplicatedApplicationsValidationResult"/></returns>
        Result<DuplicatedApplicationsValidationResult> ValidateDuplicatedApplications();

        /// <summary>
        /// Finds duplicated applications
        /// </summary>
        /// <param name="applicationIdentifier">application identifier</param>
        /// <returns><see cref="DuplicatedApplicationsValidationResult.DuplicatedApplicationItem"/></returns>
        Result<IEnumerable<DuplicatedApplicationsValidationResult.DuplicatedApplicationItem>> FindDuplicated(string applicationIdentifier);
    }
}
