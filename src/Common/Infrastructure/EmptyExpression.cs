/*
 * Builds a lambda that ignores its parameter and returns true, so it matches every row; TResult
 * must be bool.
 */
using System.Linq.Expressions;

namespace Common.Lib.Infrastructure;

public class EmptyExpression : IExpressionBuilder
{
    public static EmptyExpression Create() => new();

    public Expression<Func<T, TResult>> CreateExpression<T, TResult>()
    {
        return Expression.Lambda<Func<T, TResult>>(Expression.Constant(true), Expression.Parameter(typeof(T)));
    }
}
