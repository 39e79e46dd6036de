/*
 * Fills a fixed set of server settings types from configuration, converting each raw text value
 * into its typed property. Get creates and fills a new settings object at once. Configure
 * registers options services that fill an options instance later, whenever the options system
 * builds it. Both paths reach per-type BindCore overloads, which read each known key, convert text
 * through the Parse helpers and recurse into nested lists for the networking host settings. The
 * only shared state is the lazily built key sets used to reject unknown keys, and every conversion
 * failure surfaces as InvalidOperationException naming the value and the configuration path.
 */
namespace Microsoft.Extensions.Configuration.Binder.SourceGeneration
{
    using System;
    using System.Linq;

    /// <summary>
    /// Static class of binding routines, all static, with no mutable state: the only fields are the
    /// readonly key sets at the end, which each validation call reads.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Extensions.Configuration.Binder.SourceGeneration", "10.0.14.42308")]
    internal static class w
    {
        /// <summary>
        /// Each InterceptsLocation attribute names, in encoded form, one call site of the Get
        /// extension that the compiler routes to this method. Those calls therefore run this typed
        /// code instead of the general binder.
        /// </summary>
        [global::System.Runtime.CompilerServices.InterceptsLocationAttribute(1, @"JqgGxXKTpzsCk7Ah/eK8nFQBAABDb25maWd1cmF0aW9uRXh0ZW5zaW9ucy5jcw==")]
        [global::System.Runtime.CompilerServices.InterceptsLocationAttribute(1, @"JqgGxXKTpzsCk7Ah/eK8nM8BAABDb25maWd1cmF0aW9uRXh0ZW5zaW9ucy5jcw==")]
        [global::System.Runtime.CompilerServices.InterceptsLocationAttribute(1, @"e0jMpzeuNw+2BWUhkh6bfFEuAABTZXNzaW9uc1NlcnZlclNlcnZpY2VDb2xsZWN0aW9uRXh0ZW5zaW9ucy5jcw==")]
        [global::System.Runtime.CompilerServices.InterceptsLocationAttribute(1, @"e0jMpzeuNw+2BWUhkh6bfIczAABTZXNzaW9uc1NlcnZlclNlcnZpY2VDb2xsZWN0aW9uRXh0ZW5zaW9ucy5jcw==")]
        public static T Get<T>(this IConfiguration configuration)
        {
            // Null is passed for the options callback, so no BinderOptions exist on this path and
            // unknown keys are never rejected.
            object? instance = GetCore(configuration, typeof(T), configureOptions: null);
            if (instance == null)
            {
                // GetCore returns null when the section has neither a value nor children.
                // Substituting default(T) lets the cast below succeed for value types too, where
                // unboxing null would throw.
                instance = default(T)!;
            }
            return (T)instance;
        }

        /// <summary>
        /// These attributes redirect specific Configure calls to this overload, which binds to the
        /// default-named options instance with no binder options.
        /// </summary>
        [global::System.Runtime.CompilerServices.InterceptsLocationAttribute(1, @"e0jMpzeuNw+2BWUhkh6bfJ0OAABTZXNzaW9uc1NlcnZlclNlcnZpY2VDb2xsZWN0aW9uRXh0ZW5zaW9ucy5jcw==")]
        [global::System.Runtime.CompilerServices.InterceptsLocationAttribute(1, @"e0jMpzeuNw+2BWUhkh6bfFQQAABTZXNzaW9uc1NlcnZlclNlcnZpY2VDb2xsZWN0aW9uRXh0ZW5zaW9ucy5jcw==")]
        [global::System.Runtime.CompilerServices.InterceptsLocationAttribute(1, @"e0jMpzeuNw+2BWUhkh6bfNUoAABTZXNzaW9uc1NlcnZlclNlcnZpY2VDb2xsZWN0aW9uRXh0ZW5zaW9ucy5jcw==")]
        [global::System.Runtime.CompilerServices.InterceptsLocationAttribute(1, @"e0jMpzeuNw+2BWUhkh6bfBgrAABTZXNzaW9uc1NlcnZlclNlcnZpY2VDb2xsZWN0aW9uRXh0ZW5zaW9ucy5jcw==")]
        [global::System.Runtime.CompilerServices.InterceptsLocationAttribute(1, @"e0jMpzeuNw+2BWUhkh6bfNksAABTZXNzaW9uc1NlcnZlclNlcnZpY2VDb2xsZWN0aW9uRXh0ZW5zaW9ucy5jcw==")]
        [global::System.Runtime.CompilerServices.InterceptsLocationAttribute(1, @"e0jMpzeuNw+2BWUhkh6bfE4xAABTZXNzaW9uc1NlcnZlclNlcnZpY2VDb2xsZWN0aW9uRXh0ZW5zaW9ucy5jcw==")]
        public static global::Microsoft.Extensions.DependencyInjection.IServiceCollection Configure<TOptions>(this global::Microsoft.Extensions.DependencyInjection.IServiceCollection services, global::Microsoft.Extensions.Configuration.IConfiguration config) where TOptions : class
        {
            return Configure<TOptions>(services, Options.Options.DefaultName, config, configureOptions: null);
        }

        /// <summary>
        /// Registers everything the options system needs to build a named TOptions from config.
        /// Nothing is bound here; binding happens each time the options instance is created.
        /// </summary>
        public static global::Microsoft.Extensions.DependencyInjection.IServiceCollection Configure<TOptions>(this global::Microsoft.Extensions.DependencyInjection.IServiceCollection services, string name, global::Microsoft.Extensions.Configuration.IConfiguration config, global::System.Action<global::Microsoft.Extensions.Configuration.BinderOptions>? configureOptions) where TOptions : class
        {
            // Both arguments are checked before any registration, so a null argument leaves the
            // service collection unchanged.
            global::System.ArgumentNullException.ThrowIfNull(services, nameof(services));
            global::System.ArgumentNullException.ThrowIfNull(config, nameof(config));

            // Ensures the core options services exist, so IOptions<TOptions> can be resolved even
            // if nothing else registered them.
            global::Microsoft.Extensions.DependencyInjection.OptionsServiceCollectionExtensions.AddOptions(services);
            // The change token source ties the named options to config reload notifications, so
            // monitored options are rebuilt after the configuration changes.
            global::Microsoft.Extensions.DependencyInjection.ServiceCollectionServiceExtensions.AddSingleton<global::Microsoft.Extensions.Options.IOptionsChangeTokenSource<TOptions>>(services, new global::Microsoft.Extensions.Options.ConfigurationChangeTokenSource<TOptions>(name, config));

            // The lambda captures config and configureOptions and runs BindCoreMain on each new
            // instance, so the values read are the ones current at creation time, not at
            // registration.
            return global::Microsoft.Extensions.DependencyInjection.ServiceCollectionServiceExtensions.AddSingleton<global::Microsoft.Extensions.Options.IConfigureOptions<TOptions>>(services, new global::Microsoft.Extensions.Options.ConfigureNamedOptions<TOptions>(name, (instance) => BindCoreMain(config, instance, typeof(TOptions), configureOptions)));
        }

        /// <summary>
        /// Creates and fills a new instance of a supported type, returns a section's string value,
        /// or returns null when there is nothing to bind.
        /// </summary>
        public static object? GetCore(this global::Microsoft.Extensions.Configuration.IConfiguration configuration, global::System.Type type, global::System.Action<global::Microsoft.Extensions.Configuration.BinderOptions>? configureOptions)
        {
            global::System.ArgumentNullException.ThrowIfNull(configuration, nameof(configuration));

            // The binder options are built before the emptiness check, so an unsupported
            // BindNonPublicProperties setting throws even for an empty section.
            BinderOptions? binderOptions = GetBinderOptions(configureOptions);

            // A missing or empty section yields null rather than an object of defaults.
            if (!HasValueOrChildren(configuration))
            {
                return null;
            }

            if (type == typeof(string))
            {
                // Only a section carries its own value; asking the root configuration for a string
                // is rejected.
                if (configuration is not IConfigurationSection)
                {
                    throw new global::System.InvalidOperationException();
                }

                if (TryGetConfigurationValue(configuration, key: null, out string? value))
                {
                    return value;
                }
            }
            else if (type == typeof(global::Lorronix.Sessions.Server.Configuration.SignalRConfiguration))
            {
                // The new object starts from its own property initialisers, and keys absent from
                // configuration leave those values in place.
                var sectionRef = new global::Lorronix.Sessions.Server.Configuration.SignalRConfiguration();
                BindCore(configuration, ref sectionRef, defaultValueIfNotFound: true, binderOptions);
                return sectionRef;
            }
            else if (type == typeof(global::Lorronix.Sessions.Server.Configuration.TokenConfiguration))
            {
                var sectionRef = new global::Lorronix.Sessions.Server.Configuration.TokenConfiguration();
                BindCore(configuration, ref sectionRef, defaultValueIfNotFound: true, binderOptions);
                return sectionRef;
            }

            // Reached for any type not listed above, including a string request whose value could
            // not be read.
            throw new global::System.NotSupportedException($"Unable to bind to type '{type}': generator did not detect the type as input.");
        }

        /// <summary>
        /// Fills an existing instance in place, choosing the BindCore overload by comparing type
        /// with each supported settings type.
        /// </summary>
        public static void BindCoreMain(global::Microsoft.Extensions.Configuration.IConfiguration configuration, object? instance, global::System.Type type, global::System.Action<global::Microsoft.Extensions.Configuration.BinderOptions>? configureOptions)
        {
            // A null instance or an empty section leaves everything untouched.
            if (instance == null)
            {
                return;
            }

            if (!HasValueOrChildren(configuration))
            {
                return;
            }

            // Unlike GetCore, options are built only after the early returns, so the callback does
            // not run for a null instance or an empty section.
            BinderOptions? binderOptions = GetBinderOptions(configureOptions);

            // Matching is on the exact type, so a subclass of a listed type falls through to
            // NotSupportedException.
            if (type == typeof(global::Lorronix.Sessions.Server.Configuration.DatabaseOptions))
            {
                // The cast throws InvalidCastException if instance does not actually have the
                // stated type.
                var sectionRef = (global::Lorronix.Sessions.Server.Configuration.DatabaseOptions)instance;
                BindCore(configuration, ref sectionRef, defaultValueIfNotFound: false, binderOptions);
            }
            else if (type == typeof(global::Lorronix.Sessions.Server.Configuration.DebugOptions))
            {
                var sectionRef = (global::Lorronix.Sessions.Server.Configuration.DebugOptions)instance;
                BindCore(configuration, ref sectionRef, defaultValueIfNotFound: false, binderOptions);
            }
            else if (type == typeof(global::Lorronix.Sessions.Server.Configuration.SessionInactivityOptions))
            {
                var sectionRef = (global::Lorronix.Sessions.Server.Configuration.SessionInactivityOptions)instance;
                BindCore(configuration, ref sectionRef, defaultValueIfNotFound: false, binderOptions);
            }
            else if (type == typeof(global::Lorronix.Sessions.Server.Configuration.TokenConfiguration))
            {
                var sectionRef = (global::Lorronix.Sessions.Server.Configuration.TokenConfiguration)instance;
                BindCore(configuration, ref sectionRef, defaultValueIfNotFound: false, binderOptions);
            }
            else if (type == typeof(global::Lorronix.Sessions.Server.Configuration.SignalRConfiguration))
            {
                var sectionRef = (global::Lorronix.Sessions.Server.Configuration.SignalRConfiguration)instance;
                BindCore(configuration, ref sectionRef, defaultValueIfNotFound: false, binderOptions);
            }
            else if (type == typeof(global::Lorronix.Sessions.Server.Configuration.NetworkingHostConfiguration))
            {
                var sectionRef = (global::Lorronix.Sessions.Server.Configuration.NetworkingHostConfiguration)instance;
                BindCore(configuration, ref sectionRef, defaultValueIfNotFound: false, binderOptions);
            }
            else
            {
                throw new global::System.NotSupportedException($"Unable to bind to type '{type}': generator did not detect the type as input.");
            }
        }

        /// <summary>
        /// Reads Provider and ConnectionString from the section into an existing DatabaseOptions.
        /// </summary>
        public static void BindCore(global::Microsoft.Extensions.Configuration.IConfiguration configuration, ref global::Lorronix.Sessions.Server.Configuration.DatabaseOptions instance, bool defaultValueIfNotFound, BinderOptions? binderOptions)
        {
            // Validation runs before any property is written, so a rejected section leaves the
            // instance unchanged.
            ValidateConfigurationKeys(typeof(global::Lorronix.Sessions.Server.Configuration.DatabaseOptions), s_configKeys_DatabaseOptions, configuration, binderOptions);

            if (TryGetConfigurationValue(configuration, "Provider", out string? providerStringValue))
            {
                // An empty string leaves the current enum value unchanged instead of failing to
                // parse.
                if (!string.IsNullOrEmpty(providerStringValue))
                {
                    // Parsing ignores case, so text whose letters differ only in case from a
                    // member name still matches; a bad value throws with the Provider path in the
                    // message.
                    instance.Provider = ParseEnum<global::Lorronix.Sessions.Server.Configuration.DatabaseOptions.ProviderType>(providerStringValue, configuration.GetSection("Provider").Path);
                }
            }
            else if (defaultValueIfNotFound)
            {
                instance.Provider = instance.Provider;
            }

            if (TryGetConfigurationValue(configuration, "ConnectionString", out string? connectionStringStringValue))
            {
                // Any string found is copied as-is, including an empty one; nothing is trimmed or
                // checked.
                instance.ConnectionString = connectionStringStringValue!;
            }
            else if (defaultValueIfNotFound)
            {
                global::System.String connectionString = instance.ConnectionString;
                if (connectionString != null)
                {
                    instance.ConnectionString = connectionString;
                }
            }
        }

        /// <summary>
        /// Reads AllowInsecureProtocol, UserName and Password into an existing DebugOptions.
        /// </summary>
        public static void BindCore(global::Microsoft.Extensions.Configuration.IConfiguration configuration, ref global::Lorronix.Sessions.Server.Configuration.DebugOptions instance, bool defaultValueIfNotFound, BinderOptions? binderOptions)
        {
            ValidateConfigurationKeys(typeof(global::Lorronix.Sessions.Server.Configuration.DebugOptions), s_configKeys_DebugOptions, configuration, binderOptions);

            if (TryGetConfigurationValue(configuration, "AllowInsecureProtocol", out string? allowInsecureProtocolStringValue))
            {
                if (!string.IsNullOrEmpty(allowInsecureProtocolStringValue))
                {
                    // ParseBool accepts "true" or "false" in any letter case; "1" or "yes" throws
                    // InvalidOperationException carrying the key path.
                    instance.AllowInsecureProtocol = ParseBool(allowInsecureProtocolStringValue, configuration.GetSection("AllowInsecureProtocol").Path);
                }
            }
            else if (defaultValueIfNotFound)
            {
                instance.AllowInsecureProtocol = instance.AllowInsecureProtocol;
            }

            if (TryGetConfigurationValue(configuration, "UserName", out string? userNameStringValue))
            {
                instance.UserName = userNameStringValue!;
            }
            else if (defaultValueIfNotFound)
            {
                global::System.String userName = instance.UserName;
                if (userName != null)
                {
                    instance.UserName = userName;
                }
            }

            if (TryGetConfigurationValue(configuration, "Password", out string? passwordStringValue))
            {
                // The value is stored exactly as read, with no decoding.
                instance.Password = passwordStringValue!;
            }
            else if (defaultValueIfNotFound)
            {
                global::System.String password = instance.Password;
                if (password != null)
                {
                    instance.Password = password;
                }
            }
        }

        /// <summary>
        /// Reads the three inactivity-check settings into an existing SessionInactivityOptions.
        /// </summary>
        public static void BindCore(global::Microsoft.Extensions.Configuration.IConfiguration configuration, ref global::Lorronix.Sessions.Server.Configuration.SessionInactivityOptions instance, bool defaultValueIfNotFound, BinderOptions? binderOptions)
        {
            ValidateConfigurationKeys(typeof(global::Lorronix.Sessions.Server.Configuration.SessionInactivityOptions), s_configKeys_SessionInactivityOptions, configuration, binderOptions);

            if (TryGetConfigurationValue(configuration, "InactiveSessionCheckEnabled", out string? inactiveSessionCheckEnabledStringValue))
            {
                if (!string.IsNullOrEmpty(inactiveSessionCheckEnabledStringValue))
                {
                    instance.InactiveSessionCheckEnabled = ParseBool(inactiveSessionCheckEnabledStringValue, configuration.GetSection("InactiveSessionCheckEnabled").Path);
                }
            }
            else if (defaultValueIfNotFound)
            {
                instance.InactiveSessionCheckEnabled = instance.InactiveSessionCheckEnabled;
            }

            if (TryGetConfigurationValue(configuration, "InactiveSessionCheckSessionsOlder", out string? inactiveSessionCheckSessionsOlderStringValue))
            {
                // A null value clears the nullable TimeSpan, while an empty string, handled below,
                // leaves it as it was.
                if (inactiveSessionCheckSessionsOlderStringValue is null)
                {
                    instance.InactiveSessionCheckSessionsOlder = null;
                }
                else if (!string.IsNullOrEmpty(inactiveSessionCheckSessionsOlderStringValue))
                {
                    // Parsed with the invariant culture, so "00:30:00" becomes thirty minutes and
                    // "1.02:00:00" one day and two hours on any server locale.
                    instance.InactiveSessionCheckSessionsOlder = ParseSystemTimeSpan(inactiveSessionCheckSessionsOlderStringValue!, configuration.GetSection("InactiveSessionCheckSessionsOlder").Path);
                }
            }
            else if (defaultValueIfNotFound)
            {
                instance.InactiveSessionCheckSessionsOlder = instance.InactiveSessionCheckSessionsOlder;
            }

            if (TryGetConfigurationValue(configuration, "InactiveSessionCheckCron", out string? inactiveSessionCheckCronStringValue))
            {
                // The schedule text is stored raw; its syntax is not checked here.
                instance.InactiveSessionCheckCron = inactiveSessionCheckCronStringValue!;
            }
            else if (defaultValueIfNotFound)
            {
                global::System.String inactiveSessionCheckCron = instance.InactiveSessionCheckCron;
                if (inactiveSessionCheckCron != null)
                {
                    instance.InactiveSessionCheckCron = inactiveSessionCheckCron;
                }
            }
        }

        /// <summary>
        /// Reads the seven token settings into an existing TokenConfiguration: five plain strings
        /// and two nullable integers.
        /// </summary>
        public static void BindCore(global::Microsoft.Extensions.Configuration.IConfiguration configuration, ref global::Lorronix.Sessions.Server.Configuration.TokenConfiguration instance, bool defaultValueIfNotFound, BinderOptions? binderOptions)
        {
            ValidateConfigurationKeys(typeof(global::Lorronix.Sessions.Server.Configuration.TokenConfiguration), s_configKeys_TokenConfiguration, configuration, binderOptions);

            if (TryGetConfigurationValue(configuration, "AuthenticationScheme", out string? authenticationSchemeStringValue))
            {
                instance.AuthenticationScheme = authenticationSchemeStringValue!;
            }
            else if (defaultValueIfNotFound)
            {
                global::System.String authenticationScheme = instance.AuthenticationScheme;
                if (authenticationScheme != null)
                {
                    instance.AuthenticationScheme = authenticationScheme;
                }
            }

            if (TryGetConfigurationValue(configuration, "SecretKey", out string? secretKeyStringValue))
            {
                // The key text is stored unchanged, so any encoding it uses must be handled by
                // whatever reads SecretKey.
                instance.SecretKey = secretKeyStringValue!;
            }
            else if (defaultValueIfNotFound)
            {
                global::System.String secretKey = instance.SecretKey;
                if (secretKey != null)
                {
                    instance.SecretKey = secretKey;
                }
            }

            if (TryGetConfigurationValue(configuration, "Algorithm", out string? algorithmStringValue))
            {
                instance.Algorithm = algorithmStringValue!;
            }
            else if (defaultValueIfNotFound)
            {
                global::System.String algorithm = instance.Algorithm;
                if (algorithm != null)
                {
                    instance.Algorithm = algorithm;
                }
            }

            if (TryGetConfigurationValue(configuration, "Issuer", out string? issuerStringValue))
            {
                instance.Issuer = issuerStringValue!;
            }
            else if (defaultValueIfNotFound)
            {
                global::System.String issuer = instance.Issuer;
                if (issuer != null)
                {
                    instance.Issuer = issuer;
                }
            }

            if (TryGetConfigurationValue(configuration, "Audience", out string? audienceStringValue))
            {
                instance.Audience = audienceStringValue!;
            }
            else if (defaultValueIfNotFound)
            {
                global::System.String audience = instance.Audience;
                if (audience != null)
                {
                    instance.Audience = audience;
                }
            }

            if (TryGetConfigurationValue(configuration, "Expires", out string? expiresStringValue))
            {
                // Null clears Expires, an empty string keeps the current value, and anything else
                // must parse as an int.
                if (expiresStringValue is null)
                {
                    instance.Expires = null;
                }
                else if (!string.IsNullOrEmpty(expiresStringValue))
                {
                    // NumberStyles.Integer allows a sign and surrounding whitespace but no group
                    // separators: "3600" gives 3600, "-5" gives -5, "1,000" throws.
                    instance.Expires = ParseInt(expiresStringValue!, configuration.GetSection("Expires").Path);
                }
            }
            else if (defaultValueIfNotFound)
            {
                instance.Expires = instance.Expires;
            }

            if (TryGetConfigurationValue(configuration, "NotBefore", out string? notBeforeStringValue))
            {
                if (notBeforeStringValue is null)
                {
                    instance.NotBefore = null;
                }
                else if (!string.IsNullOrEmpty(notBeforeStringValue))
                {
                    // Parsed by the same rules as Expires, so "2147483648" overflows int and is
                    // reported as a conversion failure.
                    instance.NotBefore = ParseInt(notBeforeStringValue!, configuration.GetSection("NotBefore").Path);
                }
            }
            else if (defaultValueIfNotFound)
            {
                instance.NotBefore = instance.NotBefore;
            }
        }

        /// <summary>
        /// Reads two float timeouts and an optional long message size into an existing
        /// SignalRConfiguration.
        /// </summary>
        public static void BindCore(global::Microsoft.Extensions.Configuration.IConfiguration configuration, ref global::Lorronix.Sessions.Server.Configuration.SignalRConfiguration instance, bool defaultValueIfNotFound, BinderOptions? binderOptions)
        {
            ValidateConfigurationKeys(typeof(global::Lorronix.Sessions.Server.Configuration.SignalRConfiguration), s_configKeys_SignalRConfiguration, configuration, binderOptions);

            if (TryGetConfigurationValue(configuration, "ClientTimeoutInterval", out string? clientTimeoutIntervalStringValue))
            {
                if (!string.IsNullOrEmpty(clientTimeoutIntervalStringValue))
                {
                    // Invariant parsing means "30.5" gives 30.5 everywhere, while "30,5" throws
                    // because group separators are not allowed.
                    instance.ClientTimeoutInterval = ParseFloat(clientTimeoutIntervalStringValue, configuration.GetSection("ClientTimeoutInterval").Path);
                }
            }
            else if (defaultValueIfNotFound)
            {
                instance.ClientTimeoutInterval = instance.ClientTimeoutInterval;
            }

            if (TryGetConfigurationValue(configuration, "HandshakeTimeout", out string? handshakeTimeoutStringValue))
            {
                if (!string.IsNullOrEmpty(handshakeTimeoutStringValue))
                {
                    instance.HandshakeTimeout = ParseFloat(handshakeTimeoutStringValue, configuration.GetSection("HandshakeTimeout").Path);
                }
            }
            else if (defaultValueIfNotFound)
            {
                instance.HandshakeTimeout = instance.HandshakeTimeout;
            }

            if (TryGetConfigurationValue(configuration, "MaximumReceiveMessageSize", out string? maximumReceiveMessageSizeStringValue))
            {
                // Null clears the limit, an empty string keeps the current value, and other text
                // must be a 64-bit integer.
                if (maximumReceiveMessageSizeStringValue is null)
                {
                    instance.MaximumReceiveMessageSize = null;
                }
                else if (!string.IsNullOrEmpty(maximumReceiveMessageSizeStringValue))
                {
                    // "65536" gives 65536; values above the int range such as "3000000000" still
                    // fit in a long.
                    instance.MaximumReceiveMessageSize = ParseLong(maximumReceiveMessageSizeStringValue, configuration.GetSection("MaximumReceiveMessageSize").Path);
                }
            }
            else if (defaultValueIfNotFound)
            {
                instance.MaximumReceiveMessageSize = instance.MaximumReceiveMessageSize;
            }
        }

        /// <summary>
        /// Appends one Uri for each child section that has a non-empty value; entries already in
        /// the list are kept, so configured URLs follow them.
        /// </summary>
        public static void BindCore(global::Microsoft.Extensions.Configuration.IConfiguration configuration, ref global::System.Collections.Generic.IList<System.Uri> instance, bool defaultValueIfNotFound, BinderOptions? binderOptions)
        {
            foreach (IConfigurationSection section in configuration.GetChildren())
            {
                // Children with an empty value, or with only nested keys and no value, are skipped
                // silently.
                if (TryGetConfigurationValue(section, key: null, out string? stringValue) &&
                    !string.IsNullOrEmpty(stringValue))
                {
                    // The child's own path is passed, so an error names the exact entry, such as
                    // the second URL in the list.
                    instance.Add(ParseSystemUri(stringValue, section.Path));
                }
            }
        }

        /// <summary>
        /// Reads Transport and the Urls list into an existing NetworkingServerDefinition.
        /// </summary>
        public static void BindCore(global::Microsoft.Extensions.Configuration.IConfiguration configuration, ref global::Lorronix.Sessions.Server.Configuration.NetworkingServerDefinition instance, bool defaultValueIfNotFound, BinderOptions? binderOptions)
        {
            ValidateConfigurationKeys(typeof(global::Lorronix.Sessions.Server.Configuration.NetworkingServerDefinition), s_configKeys_NetworkingServerDefinition, configuration, binderOptions);

            if (TryGetConfigurationValue(configuration, "Transport", out string? transportStringValue))
            {
                instance.Transport = transportStringValue!;
            }
            else if (defaultValueIfNotFound)
            {
                global::System.String transport = instance.Transport;
                if (transport != null)
                {
                    instance.Transport = transport;
                }
            }

            // The Urls list is touched only when that subsection has children; otherwise the
            // existing list, or null, stays as it was.
            if (AsConfigWithChildren(configuration.GetSection("Urls")) is IConfigurationSection section1)
            {
                // An existing list is reused and appended to; a new List<Uri> is created only when
                // Urls is null.
                global::System.Collections.Generic.IList<System.Uri> local = instance.Urls ?? new global::System.Collections.Generic.List<global::System.Uri>();
                BindCore(section1, ref local, defaultValueIfNotFound: false, binderOptions);
                // Writing the list back stores a newly created list on the instance.
                instance.Urls = local;
            }
            else
            {
                instance.Urls = instance.Urls;
            }
        }

        /// <summary>
        /// Builds one NetworkingServerDefinition for each child section that has nested keys or no
        /// value, and appends it to the list.
        /// </summary>
        public static void BindCore(global::Microsoft.Extensions.Configuration.IConfiguration configuration, ref global::System.Collections.Generic.IList<global::Lorronix.Sessions.Server.Configuration.NetworkingServerDefinition> instance, bool defaultValueIfNotFound, BinderOptions? binderOptions)
        {
            foreach (IConfigurationSection section in configuration.GetChildren())
            {
                // A child holding only a plain value, such as a bare string under Servers, cannot
                // describe an object and is skipped.
                if (string.IsNullOrEmpty(section.Value) || section.GetChildren().Any())
                {
                    var instance_element = new global::Lorronix.Sessions.Server.Configuration.NetworkingServerDefinition();
                    // Each element starts from a new object, so its defaults come from that type's
                    // initialisers before configured keys are applied.
                    BindCore(section, ref instance_element, defaultValueIfNotFound: false, binderOptions);
                    instance.Add(instance_element);
                }
            }
        }

        /// <summary>
        /// Reads Servers, Transport and Version into an existing NetworkingServerVersionDefinition;
        /// the Servers list recurses through the overload above.
        /// </summary>
        public static void BindCore(global::Microsoft.Extensions.Configuration.IConfiguration configuration, ref global::Lorronix.Sessions.Server.Configuration.NetworkingServerVersionDefinition instance, bool defaultValueIfNotFound, BinderOptions? binderOptions)
        {
            ValidateConfigurationKeys(typeof(global::Lorronix.Sessions.Server.Configuration.NetworkingServerVersionDefinition), s_configKeys_NetworkingServerVersionDefinition, configuration, binderOptions);

            if (AsConfigWithChildren(configuration.GetSection("Servers")) is IConfigurationSection section1)
            {
                // As with Urls, existing servers are kept and configured ones are appended after
                // them.
                global::System.Collections.Generic.IList<global::Lorronix.Sessions.Server.Configuration.NetworkingServerDefinition> local = instance.Servers ?? new global::System.Collections.Generic.List<global::Lorronix.Sessions.Server.Configuration.NetworkingServerDefinition>();
                BindCore(section1, ref local, defaultValueIfNotFound: false, binderOptions);
                instance.Servers = local;
            }
            else
            {
                instance.Servers = instance.Servers;
            }

            if (TryGetConfigurationValue(configuration, "Transport", out string? transportStringValue))
            {
                instance.Transport = transportStringValue!;
            }
            else if (defaultValueIfNotFound)
            {
                global::System.String transport = instance.Transport;
                if (transport != null)
                {
                    instance.Transport = transport;
                }
            }

            if (TryGetConfigurationValue(configuration, "Version", out string? versionStringValue))
            {
                // Version is kept as a string and is not parsed.
                instance.Version = versionStringValue!;
            }
            else if (defaultValueIfNotFound)
            {
                global::System.String version = instance.Version;
                if (version != null)
                {
                    instance.Version = version;
                }
            }
        }

        /// <summary>
        /// Same element rule as the server list: one version definition for each child that has
        /// nested keys or no value.
        /// </summary>
        public static void BindCore(global::Microsoft.Extensions.Configuration.IConfiguration configuration, ref global::System.Collections.Generic.IList<global::Lorronix.Sessions.Server.Configuration.NetworkingServerVersionDefinition> instance, bool defaultValueIfNotFound, BinderOptions? binderOptions)
        {
            foreach (IConfigurationSection section in configuration.GetChildren())
            {
                if (string.IsNullOrEmpty(section.Value) || section.GetChildren().Any())
                {
                    var instance_element = new global::Lorronix.Sessions.Server.Configuration.NetworkingServerVersionDefinition();
                    BindCore(section, ref instance_element, defaultValueIfNotFound: false, binderOptions);
                    instance.Add(instance_element);
                }
            }
        }

        /// <summary>
        /// Binds the top of the networking tree: Versions, which contain Servers, which contain
        /// Urls, each level through its own overload.
        /// </summary>
        public static void BindCore(global::Microsoft.Extensions.Configuration.IConfiguration configuration, ref global::Lorronix.Sessions.Server.Configuration.NetworkingHostConfiguration instance, bool defaultValueIfNotFound, BinderOptions? binderOptions)
        {
            ValidateConfigurationKeys(typeof(global::Lorronix.Sessions.Server.Configuration.NetworkingHostConfiguration), s_configKeys_NetworkingHostConfiguration, configuration, binderOptions);

            // Without children under Versions the existing list is left unchanged.
            if (AsConfigWithChildren(configuration.GetSection("Versions")) is IConfigurationSection section1)
            {
                global::System.Collections.Generic.IList<global::Lorronix.Sessions.Server.Configuration.NetworkingServerVersionDefinition> local = instance.Versions ?? new global::System.Collections.Generic.List<global::Lorronix.Sessions.Server.Configuration.NetworkingServerVersionDefinition>();
                BindCore(section1, ref local, defaultValueIfNotFound: false, binderOptions);
                instance.Versions = local;
            }
            else
            {
                instance.Versions = instance.Versions;
            }
        }

        /// <returns>true if value has been successfully retrieved, otherwise false.</returns>
        public static bool TryGetConfigurationValue(global::Microsoft.Extensions.Configuration.IConfiguration configuration, string? key, out string? value)
        {
            // The concrete ConfigurationSection supplies TryGetValue, which reads a child key, or
            // the section's own value when key is null.
            if (configuration is ConfigurationSection section)
            {
                return section.TryGetValue(key, out value);
            }

            // For other implementations, a null key reads the section's own value, and the root
            // configuration, which is not a section, yields null.
            value = key is null
                ? (configuration as IConfigurationSection)?.Value
                : configuration[key];

            // Only null counts as missing, so an empty string is reported as found and callers
            // decide how to treat it.
            return value is not null;
        }

        /// <summary>
        /// Throws when the section has a key the target type does not declare, but only if
        /// BinderOptions enables ErrorOnUnknownConfiguration. Get and the shorter Configure
        /// overload pass null options, so they skip this check.
        /// </summary>
        public static void ValidateConfigurationKeys(global::System.Type type, global::System.Lazy<global::System.Collections.Generic.HashSet<string>> keys, global::Microsoft.Extensions.Configuration.IConfiguration configuration, global::Microsoft.Extensions.Configuration.BinderOptions? binderOptions)
        {
            if (binderOptions?.ErrorOnUnknownConfiguration is true)
            {
                global::System.Collections.Generic.List<string>? temp = null;

                // Every unknown key is collected before throwing, so one error lists all of them.
                foreach (IConfigurationSection section in configuration.GetChildren())
                {
                    // The key sets ignore case, so "provider" matches Provider, while a
                    // DatabaseOptions section containing Timeout would be reported as 'Timeout'.
                    if (!keys.Value.Contains(section.Key))
                    {
                        (temp ??= new global::System.Collections.Generic.List<string>()).Add($"'{section.Key}'");
                    }
                }

                if (temp != null)
                {
                    throw new global::System.InvalidOperationException($"'ErrorOnUnknownConfiguration' was set on the provided BinderOptions, but the following properties were not found on the instance of {type}: {string.Join(", ", temp)}");
                }
            }
        }

        /// <summary>
        ///  Check if current configuration node has any values or children
        /// </summary>
        public static bool HasValueOrChildren(global::Microsoft.Extensions.Configuration.IConfiguration configuration)
        {
            // A section whose value is an empty string still counts as having a value, because
            // only null is treated as absent.
            if ((configuration as IConfigurationSection)?.Value is not null)
            {
                return true;
            }

            return AsConfigWithChildren(configuration) is not null;
        }

        /// <summary>
        /// Returns the same configuration when it has at least one child, and null otherwise.
        /// </summary>
        public static IConfiguration? AsConfigWithChildren(global::Microsoft.Extensions.Configuration.IConfiguration configuration)
        {
            // The loop returns on the first child, so the remaining children are never enumerated.
            foreach (IConfigurationSection _ in configuration.GetChildren())
            {
                return configuration;
            }

            return null;
        }

        /// <summary>
        /// Turns the optional callback into a BinderOptions instance, or null when no callback is
        /// given, which disables unknown-key checks.
        /// </summary>
        public static BinderOptions? GetBinderOptions(Action<global::Microsoft.Extensions.Configuration.BinderOptions>? configureOptions)
        {
            if (configureOptions is null)
            {
                return null;
            }

            BinderOptions binderOptions = new BinderOptions();
            // The callback runs on a new instance on every call, so settings are not shared
            // between binds.
            configureOptions(binderOptions);

            // Binding non-public properties is rejected outright; these routines set only the
            // properties listed in their code.
            if (binderOptions.BindNonPublicProperties)
            {
                throw new global::System.NotSupportedException($"The configuration binding source generator does not support '{nameof(BinderOptions)}.{nameof(BinderOptions.BindNonPublicProperties)}'.");
            }

            return binderOptions;
        }

        /// <summary>
        /// Each Parse helper wraps any parsing exception in InvalidOperationException that names
        /// the text, the key path and the target type, and keeps the original as the inner
        /// exception.
        /// </summary>
        public static T ParseEnum<T>(string value, string path) where T : struct
        {
            try
            {
                // Enum.Parse also accepts numeric text, so "1" maps to the member whose value is
                // 1.
                return global::System.Enum.Parse<T>(value, ignoreCase: true);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to convert configuration value '{value ?? "null"}' at '{path}' to type '{typeof(T)}'.", ex);
            }
        }

        public static bool ParseBool(string value, string path)
        {
            try
            {
                // Surrounding whitespace is allowed, so " True " parses to true.
                return bool.Parse(value);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to convert configuration value '{value ?? "null"}' at '{path}' to type '{typeof(bool)}'.", ex);
            }
        }

        public static TimeSpan ParseSystemTimeSpan(string value, string path)
        {
            try
            {
                // The invariant culture fixes the separators, so "00:05:00" means five minutes on
                // any server locale.
                return TimeSpan.Parse(value, global::System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to convert configuration value '{value ?? "null"}' at '{path}' to type '{typeof(TimeSpan)}'.", ex);
            }
        }

        public static int ParseInt(string value, string path)
        {
            try
            {
                // Out-of-range input such as "2147483648" raises OverflowException, which is
                // wrapped like any format error.
                return int.Parse(value, global::System.Globalization.NumberStyles.Integer, global::System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to convert configuration value '{value ?? "null"}' at '{path}' to type '{typeof(int)}'.", ex);
            }
        }

        public static float ParseFloat(string value, string path)
        {
            try
            {
                // NumberStyles.Float allows an exponent, so "1e3" gives 1000.
                return float.Parse(value, global::System.Globalization.NumberStyles.Float, global::System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to convert configuration value '{value ?? "null"}' at '{path}' to type '{typeof(float)}'.", ex);
            }
        }

        public static long ParseLong(string value, string path)
        {
            try
            {
                // Accepts the same forms as ParseInt over the 64-bit range.
                return long.Parse(value, global::System.Globalization.NumberStyles.Integer, global::System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to convert configuration value '{value ?? "null"}' at '{path}' to type '{typeof(long)}'.", ex);
            }
        }

        public static Uri ParseSystemUri(string value, string path)
        {
            try
            {
                // RelativeOrAbsolute means text without a scheme, such as "/hub", becomes a
                // relative Uri instead of failing; only text that is malformed either way throws.
                return new Uri(value, UriKind.RelativeOrAbsolute);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Failed to convert configuration value '{value ?? "null"}' at '{path}' to type '{typeof(Uri)}'.", ex);
            }
        }

        /// <summary>
        /// Each key set is built on first use by ValidateConfigurationKeys and compares keys
        /// ignoring case. Its entries must match the keys the matching BindCore reads, or valid
        /// keys would be reported as unknown.
        /// </summary>
        private static readonly global::System.Lazy<global::System.Collections.Generic.HashSet<string>> s_configKeys_DatabaseOptions = new global::System.Lazy<global::System.Collections.Generic.HashSet<string>>(() => { var s = new global::System.Collections.Generic.HashSet<string>(global::System.StringComparer.OrdinalIgnoreCase); s.Add("Provider"); s.Add("ConnectionString"); return s; });
        private static readonly global::System.Lazy<global::System.Collections.Generic.HashSet<string>> s_configKeys_DebugOptions = new global::System.Lazy<global::System.Collections.Generic.HashSet<string>>(() => { var s = new global::System.Collections.Generic.HashSet<string>(global::System.StringComparer.OrdinalIgnoreCase); s.Add("AllowInsecureProtocol"); s.Add("UserName"); s.Add("Password"); return s; });
        private static readonly global::System.Lazy<global::System.Collections.Generic.HashSet<string>> s_configKeys_SessionInactivityOptions = new global::System.Lazy<global::System.Collections.Generic.HashSet<string>>(() => { var s = new global::System.Collections.Generic.HashSet<string>(global::System.StringComparer.OrdinalIgnoreCase); s.Add("InactiveSessionCheckEnabled"); s.Add("InactiveSessionCheckSessionsOlder"); s.Add("InactiveSessionCheckCron"); return s; });
        /// <summary>
        /// All seven token keys are listed, covering the nullable Expires and NotBefore.
        /// </summary>
        private static readonly global::System.Lazy<global::System.Collections.Generic.HashSet<string>> s_configKeys_TokenConfiguration = new global::System.Lazy<global::System.Collections.Generic.HashSet<string>>(() => { var s = new global::System.Collections.Generic.HashSet<string>(global::System.StringComparer.OrdinalIgnoreCase); s.Add("AuthenticationScheme"); s.Add("SecretKey"); s.Add("Algorithm"); s.Add("Issuer"); s.Add("Audience"); s.Add("Expires"); s.Add("NotBefore"); return s; });
        private static readonly global::System.Lazy<global::System.Collections.Generic.HashSet<string>> s_configKeys_SignalRConfiguration = new global::System.Lazy<global::System.Collections.Generic.HashSet<string>>(() => { var s = new global::System.Collections.Generic.HashSet<string>(global::System.StringComparer.OrdinalIgnoreCase); s.Add("ClientTimeoutInterval"); s.Add("HandshakeTimeout"); s.Add("MaximumReceiveMessageSize"); return s; });
        /// <summary>
        /// Urls is listed even though it is read as a subsection, so a Urls list does not count as
        /// unknown.
        /// </summary>
        private static readonly global::System.Lazy<global::System.Collections.Generic.HashSet<string>> s_configKeys_NetworkingServerDefinition = new global::System.Lazy<global::System.Collections.Generic.HashSet<string>>(() => { var s = new global::System.Collections.Generic.HashSet<string>(global::System.StringComparer.OrdinalIgnoreCase); s.Add("Transport"); s.Add("Urls"); return s; });
        private static readonly global::System.Lazy<global::System.Collections.Generic.HashSet<string>> s_configKeys_NetworkingServerVersionDefinition = new global::System.Lazy<global::System.Collections.Generic.HashSet<string>>(() => { var s = new global::System.Collections.Generic.HashSet<string>(global::System.StringComparer.OrdinalIgnoreCase); s.Add("Servers"); s.Add("Transport"); s.Add("Version"); return s; });
        /// <summary>
        /// Versions is the only key accepted at the host level; everything else sits under the
        /// nested lists.
        /// </summary>
        private static readonly global::System.Lazy<global::System.Collections.Generic.HashSet<string>> s_configKeys_NetworkingHostConfiguration = new global::System.Lazy<global::System.Collections.Generic.HashSet<string>>(() => { var s = new global::System.Collections.Generic.HashSet<string>(global::System.StringComparer.OrdinalIgnoreCase); s.Add("Versions"); return s; });
    }
}
