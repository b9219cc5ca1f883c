/*
 * Supplies a typed lambda expression on demand, used as query conditions.
 */
using System.Linq.Expressions;

namespace Common.Lib.Infrastructure;

public interface IExpressionBuilder
{
    Expression<Func<T, TResult>> CreateExpression<T, TResult>();
}
