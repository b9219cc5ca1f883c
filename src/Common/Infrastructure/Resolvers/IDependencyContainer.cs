/*
 * Abstraction for getting an instance of a type by resolving it.
 */
namespace Common.Lib.Infrastructure.Resolvers;

public interface IDependencyContainer
{
    T ResolveAndConstruct<T>();
}
