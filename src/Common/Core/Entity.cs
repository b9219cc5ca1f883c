/*
 * Base entity with a Guid key that reports which mapped properties differ from an optional parent
 * copy, and sets properties by name.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Common.Lib.Core;

public class Entity
{
    public Guid Id { get; set; }

    [NotMapped]
    public Entity? ParentEntity { get; set; }

    public EntityChanges GetChanges()
    {
        var output = new EntityChanges();
        foreach (var property in GetType().GetProperties())
        {
            if (!property.CanWrite || property.IsDefined(typeof(NotMappedAttribute), true))
                continue;
            var value = property.GetValue(this);
            // Without a parent every property counts, so an Item yields Id, Name and Stock.
            if (ParentEntity == null || !Equals(value, property.GetValue(ParentEntity)))
                output.Changes[property.Name] = value;
        }
        return output;
    }

    public void ApplyChanges(Dictionary<string, object?> changes)
    {
        foreach (var change in changes)
            GetType().GetProperty(change.Key)!.SetValue(this, change.Value);
    }
}
