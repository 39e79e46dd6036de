/*
 * Adapts Prism's container interface onto Microsoft.Extensions.DependencyInjection. Registrations
 * become service descriptors in Services, and resolution goes through ServiceProvider, which the
 * Finalizing action builds when FinalizeExtension runs. Registrations therefore belong before
 * finalization, and Resolve and CreateScope need ServiceProvider to be set first. Named
 * registrations map to keyed services that use the name as the key. Factory registrations,
 * RegisterMany, resolution with extra parameters and the named IsRegistered all throw
 * NotSupportedException. Each scope wraps an IServiceScope in a LorronixScopedProvider.
 */
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;

namespace Lorronix.Applications.Wpf.Bootstrap;

internal sealed class LorronixContainerExtension
    : IContainerExtension
{
    public IServiceCollection Services { get; }
    /// <summary>
    /// Stays null until internal code assigns it; Resolve dereferences it without a check.
    /// </summary>
    public IServiceProvider ServiceProvider { get; internal set; }

    public LorronixContainerExtension(IServiceCollection services)
    {
        this.Services = services;
    }

    /// <summary>
    /// Holds only the scope from the latest CreateScope call; each call replaces it without
    /// disposing the previous one.
    /// </summary>
    public IScopedProvider CurrentScope { get; private set; }

    public IScopedProvider CreateScope()
    {
        // Scopes are created from the root provider, not from CurrentScope.
        CurrentScope = new LorronixScopedProvider(this.ServiceProvider.CreateScope());
        return CurrentScope;
    }

    /// <summary>
    /// Run by FinalizeExtension, once Prism's registrations are done: it builds the provider.
    /// </summary>
    internal Action? Finalizing { get; init; }

    public void FinalizeExtension()
    {
        Finalizing?.Invoke();
    }

    public bool IsRegistered(Type type)
    {
        if (this.ServiceProvider is null)
        {
            // No provider yet, so only descriptors can answer. A type counts as registered when it
            // is the service type of a descriptor. Instance registrations carry one too, so they
            // match here.
            return this.Services.Any(s => s.ServiceType == type);
        }
        // Once the provider is built, this answers from registrations without constructing the
        // service.
        var isService = this.ServiceProvider.GetService<IServiceProviderIsService>();
        if (isService is not null)
        {
            return isService.IsService(type);
        }

        // This fallback resolves a real instance just to test for it, which can construct the
        // service and its dependencies.
        return this.ServiceProvider.GetService(type) is not null;
    }

    public bool IsRegistered(Type type, string name)
    {
        throw new NotSupportedException();
    }

    public IContainerRegistry Register(Type from, Type to)
    {
        // Prism's plain Register maps to transient, giving a new instance on each resolve.
        _ = this.Services.AddTransient(from, to);
        return this;
    }

    public IContainerRegistry Register(Type from, Type to, string name)
    {
        // The name becomes the service key, so Resolve(Type, string) must pass the same string.
        _ = this.Services.AddKeyedTransient(from, name, to);
        return this;
    }

    public IContainerRegistry Register(Type type, Func<object> factoryMethod)
    {
        throw new NotSupportedException();
    }

    public IContainerRegistry Register(Type type, Func<IContainerProvider, object> factoryMethod)
    {
        throw new NotSupportedException();
    }

    public IContainerRegistry RegisterInstance(Type type, object instance)
    {
        // The given object is returned for every resolve of that type.
        _ = this.Services.AddSingleton(type, instance);
        return this;
    }

    public IContainerRegistry RegisterInstance(Type type, object instance, string name)
    {
        _ = this.Services.AddKeyedSingleton(type, name, instance);
        return this;
    }

    public IContainerRegistry RegisterMany(Type type, params Type[] serviceTypes)
    {
        throw new NotSupportedException();
    }

    public IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes)
    {
        throw new NotSupportedException();
    }

    public IContainerRegistry RegisterScoped(Type from, Type to)
    {
        _ = this.Services.AddScoped(from, to);
        return this;
    }

    public IContainerRegistry RegisterScoped(Type type, Func<object> factoryMethod)
    {
        throw new NotSupportedException();
    }

    public IContainerRegistry RegisterScoped(Type type, Func<IContainerProvider, object> factoryMethod)
    {
        throw new NotSupportedException();
    }

    public IContainerRegistry RegisterSingleton(Type from, Type to)
    {
        _ = this.Services.AddSingleton(from, to);
        return this;
    }

    public IContainerRegistry RegisterSingleton(Type from, Type to, string name)
    {
        _ = this.Services.AddKeyedSingleton(from, name, to);
        return this;
    }

    public IContainerRegistry RegisterSingleton(Type type, Func<object> factoryMethod)
    {
        throw new NotSupportedException();
    }

    public IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod)
    {
        throw new NotSupportedException();
    }

    public object Resolve(Type type)
    {
        // GetRequiredService throws InvalidOperationException for an unregistered type instead of
        // returning null.
        return this.ServiceProvider.GetRequiredService(type);
    }

    public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
    {
        throw new NotSupportedException();
    }

    public object Resolve(Type type, string name)
    {
        // Looks up the keyed service registered under the same name string, and throws when no
        // such key exists.
        return this.ServiceProvider.GetRequiredKeyedService(type, name);
    }

    public object Resolve(Type type, string name, params (Type Type, object Instance)[] parameters)
    {
        throw new NotSupportedException();
    }

    private sealed class LorronixScopedProvider(IServiceScope serviceScope)
        : IScopedProvider
    {
        /// <summary>
        /// Owned by this wrapper; Dispose releases the scope and the services it created.
        /// </summary>
        private readonly IServiceScope serviceScope = serviceScope;

        public bool IsAttached { get; set; }

        /// <summary>
        /// A scoped provider reports itself as the current scope.
        /// </summary>
        public IScopedProvider CurrentScope
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Returns a new wrapper that owns its own IServiceScope and must be disposed through that
        /// wrapper.
        /// </summary>
        public IScopedProvider CreateScope() => new LorronixScopedProvider(this.serviceScope.ServiceProvider.CreateScope());
        public void Dispose() => this.serviceScope.Dispose();
        public object Resolve(Type type) => this.serviceScope.ServiceProvider.GetRequiredService(type);
        public object Resolve(Type type, params (Type Type, object Instance)[] parameters) => throw new NotSupportedException();
        public object Resolve(Type type, string name) => this.serviceScope.ServiceProvider.GetRequiredKeyedService(type, name);
        public object Resolve(Type type, string name, params (Type Type, object Instance)[] parameters) => throw new NotSupportedException();
    }
}
