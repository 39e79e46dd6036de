// Stand-in for DevExpressMvvm (not served): the collection helper from DevExpress.Mvvm.Native.
using System.Collections.ObjectModel;

namespace DevExpress.Mvvm.Native;

public static class ObservableCollectionExtensions
{
    public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source) => new(source);
}
