/*
 * Resolves a type from the service provider, or constructs it with provider-supplied constructor
 * arguments when it isn't registered.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Common.Lib.Infrastructure.Resolvers;

public class DependencyContainer(IServiceProvider serviceProvider) : IDependencyContainer
{
    public T ResolveAndConstruct<T>() => ActivatorUtilities.GetServiceOrCreateInstance<T>(serviceProvider);
}
