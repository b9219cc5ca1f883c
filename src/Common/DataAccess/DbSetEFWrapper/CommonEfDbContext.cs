/*
 * EF Core context base that hands out DbSets either by generic type or by entity type name.
 */
using Common.Lib.Core;
using Common.Lib.Core.Context;
using Microsoft.EntityFrameworkCore;

namespace Common.Lib.DataAcces.EFCore;

public class CommonEfDbContext(DbContextOptions options) : DbContext(options), IDbSetProvider
{
    public DbSet<T> ResolveDbSet<T>() where T : Entity => Set<T>();

    public object ResolveDbSet(string typeName)
    {
        var entityType = Model.FindEntityType(typeName)!.ClrType;
        // Type.EmptyTypes picks the parameterless generic overload, not this string one, so the
        // name resolves to the typed Set.
        return GetType().GetMethod(nameof(ResolveDbSet), Type.EmptyTypes)!.MakeGenericMethod(entityType).Invoke(this, null)!;
    }

    Task<int> IDbSetProvider.SaveChangesAsync() => SaveChangesAsync();
}
