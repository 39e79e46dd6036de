// Stand-in for Prism.Core (not served): the per-property error store behind INotifyDataErrorInfo.
namespace Prism.Mvvm;

public class ErrorsContainer<T>(Action<string> raiseErrorsChanged)
{
    private readonly Dictionary<string, List<T>> _errors = new(StringComparer.Ordinal);

    public bool HasErrors => _errors.Count > 0;

    /// <summary>The errors of one property; a null or empty name gives the errors of all properties.</summary>
    public IEnumerable<T> GetErrors(string? propertyName)
    {
        if (string.IsNullOrEmpty(propertyName))
        {
            return _errors.Values.SelectMany(errors => errors).ToList();
        }

        return _errors.TryGetValue(propertyName, out var errors) ? errors.ToList() : [];
    }

    /// <summary>Replaces the errors of a property; an empty list clears them. Raises the change only when the errors differ.</summary>
    public void SetErrors(string? propertyName, IEnumerable<T>? newErrors)
    {
        var key = propertyName ?? string.Empty;
        var errors = newErrors?.ToList() ?? [];
        var hadErrors = _errors.TryGetValue(key, out var current);
        if (hadErrors ? current!.SequenceEqual(errors) : errors.Count == 0)
        {
            return;
        }

        if (errors.Count == 0)
        {
            _errors.Remove(key);
        }
        else
        {
            _errors[key] = errors;
        }

        raiseErrorsChanged(key);
    }
}
