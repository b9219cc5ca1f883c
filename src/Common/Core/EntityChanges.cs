/*
 * Holds changed property values keyed by property name, filled by Entity.GetChanges.
 */
namespace Common.Lib.Core;

public class EntityChanges
{
    public Dictionary<string, object?> Changes { get; } = new();
}
