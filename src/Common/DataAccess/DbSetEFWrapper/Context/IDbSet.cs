/*
 * Marks a disposable, enumerable set of entities of one type.
 */
namespace Common.Lib.Core.Context;

public interface IDbSet<T> : IEnumerable<T>, IDisposable
    where T : Entity
{
}
