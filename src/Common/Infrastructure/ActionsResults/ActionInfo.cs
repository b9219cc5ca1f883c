/*
 * Declares an empty class with no members and no data.
 */
namespace Common.Lib.Infrastructure.ActionsResults;

public class ActionInfo
{
}
