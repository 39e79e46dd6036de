/*
 * Registers concrete, non-nested classes from an assembly with a Prism container registry,
 * skipping already registered types; one overload filters by a caller's predicate, the other by an
 * exact namespace match.
 */
using System.Reflection;

namespace Prism.Ioc;

public static class ApplicationsContainerRegistryExtensions
{
    #region Public

    public static void Register(this IContainerRegistry containerRegistry, Assembly assembly, String classesNamespace)
    {
        containerRegistry.Register(assembly, t => DefaultNamespaceRegisterPredicate.Invoke(t, classesNamespace));
    }

    public static void Register(this IContainerRegistry containerRegistry, Assembly assembly, Func<Type, Boolean> predicate)
    {
        // ToArray runs every predicate and IsRegistered check before any registration happens.
        Type[] classes = assembly.GetTypes().Where(t => predicate.Invoke(t) && !containerRegistry.IsRegistered(t)).ToArray();

        foreach (Type pageType in classes)
        {
            containerRegistry.Register(pageType);
        }
    }

    public static readonly Func<Type, Boolean> DefaultRegisterPredicate = type =>
        type.IsClass && !type.IsAbstract && !type.IsNested;

    /// <summary>
    /// Ordinal equality excludes sub-namespaces, so "App.Views.Dialogs" fails for "App.Views", and
    /// types in the global namespace never match.
    /// </summary>
    public static readonly Func<Type, String, Boolean> DefaultNamespaceRegisterPredicate = (type, classesNamespace) =>
        DefaultRegisterPredicate(type) &&
        !String.IsNullOrEmpty(type.Namespace) &&
        type.Namespace.Equals(classesNamespace, StringComparison.Ordinal);

    #endregion
}
