namespace Lorronix.Library.Errors;

/// <summary>
/// Defines a service to display general errors on UI.
/// </summary>
public interface IExceptionService
{
  /// <summary>
  /// Handles a exception.
  /// </summary>
  /// <param name="obj">Object containing the exception.</param>
  void HandleException(object obj);
}
