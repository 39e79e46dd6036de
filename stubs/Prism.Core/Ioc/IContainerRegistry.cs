// Stand-in for Prism.Core (not served): the container contracts that the applications register into and resolve from.
namespace Prism.Ioc;

public interface IContainerRegistry
{
    IContainerRegistry RegisterInstance(Type type, object instance);
    IContainerRegistry RegisterInstance(Type type, object instance, string name);
    IContainerRegistry RegisterSingleton(Type from, Type to);
    IContainerRegistry RegisterSingleton(Type from, Type to, string name);
    IContainerRegistry RegisterSingleton(Type type, Func<object> factoryMethod);
    IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod);
    IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes);
    IContainerRegistry Register(Type from, Type to);
    IContainerRegistry Register(Type from, Type to, string name);
    IContainerRegistry Register(Type type, Func<object> factoryMethod);
    IContainerRegistry Register(Type type, Func<IContainerProvider, object> factoryMethod);
    IContainerRegistry RegisterMany(Type type, params Type[] serviceTypes);
    IContainerRegistry RegisterScoped(Type from, Type to);
    IContainerRegistry RegisterScoped(Type type, Func<object> factoryMethod);
    IContainerRegistry RegisterScoped(Type type, Func<IContainerProvider, object> factoryMethod);
    bool IsRegistered(Type type);
    bool IsRegistered(Type type, string name);
}

public interface IContainerProvider
{
    object Resolve(Type type);
    object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    object Resolve(Type type, string name);
    object Resolve(Type type, string name, params (Type Type, object Instance)[] parameters);
    IScopedProvider CurrentScope { get; }
    IScopedProvider CreateScope();
}

public interface IScopedProvider : IContainerProvider, IDisposable
{
    bool IsAttached { get; set; }
}

public interface IContainerExtension : IContainerProvider, IContainerRegistry
{
    void FinalizeExtension();
}

/// <summary>The application's container, set once at start-up for code that XAML creates.</summary>
public static class ContainerLocator
{
    public static IContainerExtension Current { get; private set; } = null!;

    public static IContainerProvider Container => Current;

    public static void SetContainerExtension(IContainerExtension containerExtension) => Current = containerExtension;
}

public static class ContainerRegistryExtensions
{
    public static IContainerRegistry Register(this IContainerRegistry containerRegistry, Type type) => containerRegistry.Register(type, type);
}

public static class ContainerProviderExtensions
{
    public static T Resolve<T>(this IContainerProvider containerProvider) => (T)containerProvider.Resolve(typeof(T));
}
