/*
 * Exposes a settable container from which an object resolves its dependencies.
 */
namespace Common.Lib.Infrastructure.Resolvers;

public interface IDependencyInjectable
{
    IDependencyContainer DepCon { get; set; }
}
