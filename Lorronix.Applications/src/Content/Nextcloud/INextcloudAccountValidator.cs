/*
 * Reports whether the account needs validation, and runs that validation.
 */
namespace Lorronix.Applications.Content.Nextcloud;

public interface INextcloudAccountValidator
{
    Task<bool> HasToValidate(CancellationToken cancellationToken);

    Task Validate(CancellationToken cancellationToken);
}
