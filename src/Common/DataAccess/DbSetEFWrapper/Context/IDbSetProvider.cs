/*
 * Declares the EF Core context contract: resolve a DbSet by entity type or by type name, and save
 * changes.
 */
using Common.Lib.Core;
using Microsoft.EntityFrameworkCore;

namespace Common.Lib.Core.Context
{
    public interface IDbSetProvider : IDisposable
    {
        DbSet<T> ResolveDbSet<T>() where T : Entity;
        object ResolveDbSet(string typeName);

        int SaveChanges();
        Task<int> SaveChangesAsync();
    }
}
