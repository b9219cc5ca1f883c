/*
 * Query outcome as a success flag, plus a value in the generic form; CastTo copies both, throwing
 * InvalidCastException when the value isn't a TOut.
 */
namespace Common.Lib.Infrastructure.ActionsResults;

public class QueryResult
{
    public bool IsSuccess { get; set; }
}

public class QueryResult<T> : QueryResult
{
    public T? Value { get; set; }

    public QueryResult<TOut> CastTo<TOut>()
    {
        var output = new QueryResult<TOut>()
        {
            IsSuccess = IsSuccess,
            Value = (TOut?)(object?)Value,
        };
        return output;
    }
}
