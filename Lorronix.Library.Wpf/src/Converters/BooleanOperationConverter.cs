/*
 * Combines a binding's values into one nullable bool by folding every bool among them with And or
 * Or, as chosen by Operation. Values that are not bool are skipped, and when no bool is present
 * the result is null.
 */
using System.Windows.Data;

namespace Lorronix.Library.Wpf.Converters;

public class BooleanOperationConverter : IMultiValueConverter
{
    public enum BooleanOperation
    {
        And,
        Or
    }

    public BooleanOperation Operation { get; set; }

    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Null until the first bool is seen, which seeds the result; later bools are folded in.
        // Example with And: {true, "x", false} gives true, then false.
        bool? result = null;
        foreach (var value in values)
        {
            if (value is bool booleanValue)
            {
                if (!result.HasValue)
                {
                    result = booleanValue;
                }
                else
                {
                    switch (Operation)
                    {
                        case BooleanOperation.And:
                            result = result.Value && booleanValue;
                            break;
                        case BooleanOperation.Or:
                            result = result.Value || booleanValue;
                            break;
                        // An Operation outside the two cases leaves the first bool as the result.
                        default:
                            break;
                    }
                }
            }
        }
        return result;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
