/*
 * Wraps one EF Core DbSet<T> behind IDbSet<T> and works in one of two modes. In standalone mode,
 * assigning DepCon builds a CommonEfDbContext and resolves its set, and each add, update or delete
 * saves at once. In unit-of-work mode, the DbSet constructor injects a shared set, and saving is
 * left to whoever owns its context. Queries turn IExpressionBuilder conditions into expressions
 * and wrap the results in QueryResult. In standalone mode, DepCon must be assigned before any
 * member touches DbSet.
 */
using Common.Lib.Core;
using Common.Lib.Core.Context;
using Common.Lib.Infrastructure;
using Common.Lib.Infrastructure.ActionsResults;
using Common.Lib.Infrastructure.Log;
using Common.Lib.Infrastructure.Resolvers;
using Microsoft.EntityFrameworkCore;
using System.Collections;

namespace Common.Lib.DataAcces.EFCore;

public class SingleDbSetEFWrapper<T> : IDbSet<T>, IDependencyInjectable
    where T : Entity
{
    private IDependencyContainer _depCon;
    public IDependencyContainer DepCon
    {
        get { return _depCon; }
        // BelongsToUnitOfWork is read at assignment time, so it must already be true for a shared
        // set; otherwise a new context and set replace the injected one.
        set
        {
            _depCon = value;
            if (!BelongsToUnitOfWork)
            {
                DbSetProvider = _depCon.ResolveAndConstruct<CommonEfDbContext>();
                DbSet = DbSetProvider.ResolveDbSet<T>();
            }
        }
    }
    /// <summary>
    /// This is assigned only in standalone mode and stays null under a unit of work, which is why
    /// Dispose uses ?. and every save is guarded by BelongsToUnitOfWork.
    /// </summary>
    private IDbSetProvider DbSetProvider { get; set; }
    public DbSet<T> DbSet { get; set; }
    public bool BelongsToUnitOfWork { get; set; }
    public SingleDbSetEFWrapper()
    {
    }
    public SingleDbSetEFWrapper(DbSet<T> dbSet) : this()
    {
        // Setting this flag here keeps a later DepCon assignment from overwriting the injected
        // set.
        BelongsToUnitOfWork = true;
        DbSet = dbSet;
    }

    /// <summary>
    /// Each enumeration runs a fresh query against the store through the queryable.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator() => DbSet.AsQueryable().GetEnumerator();
    public IEnumerator<T> GetEnumerator() => DbSet.AsQueryable().GetEnumerator();

    public T Add(T entity)
    {
        // This blocks on the async path and returns only Value, dropping IsSuccess.
        return AddAsync(entity).Result.Value;
    }
    public async Task<QueryResult<T>> AddAsync(T entity, ActionInfo? actionInfo = null, OperationInfo? trace = null)
    {
        var addedEfEntity = await DbSet.AddAsync(entity);
        var output = addedEfEntity.Entity;
        // Saving happens only when EF returned an entity and this wrapper owns its context; under
        // a unit of work the entity is only tracked.
        if (output != null)
        {
            if (!BelongsToUnitOfWork)
            {
                await DbSetProvider.SaveChangesAsync();
            }
        }
        var res = new QueryResult<T>()
        {
            IsSuccess = true,
            Value = output,
        };
        return res;
    }
    public async Task<QueryResult<Entity>> AddObjectAsync(Entity entity)
    {
        var typedResult = await AddAsync(entity as T);
        return typedResult.CastTo<Entity>();
    }

    public T Update(T entity)
    {
        return UpdateAsync(entity).Result.Value;
    }
    public async Task<QueryResult<T>> UpdateAsync(T entity, ActionInfo? actionInfo = null, OperationInfo? trace = null)
    {
        // The incoming object is never attached. The tracked row is loaded by Id and linked as
        // ParentEntity, and the changes taken from the incoming object are applied onto that row.
        if(entity.ParentEntity != null)
            entity.ParentEntity = null;
        var efEntity = await DbSet.FindAsync(entity.Id);
        if (efEntity == null)
            return new QueryResult<T>() { IsSuccess = false };
        entity.ParentEntity = efEntity;
        var entityAsChanges = entity.GetChanges();
        efEntity.ApplyChanges(entityAsChanges.Changes);
        // DbSet.Update marks the tracked row as modified, so all its properties are written on
        // save.
        var updatedEfEntity = DbSet.Update(efEntity);
        var output = updatedEfEntity.Entity;

        if (output != null)
        {
            if (!BelongsToUnitOfWork)
            {
                await DbSetProvider.SaveChangesAsync();
            }
        }

        var res = new QueryResult<T>()
        {
            IsSuccess = true,
            Value = output,
        };
        return res;
    }
    public async Task<QueryResult<Entity>> UpdateObjectAsync(Entity entity)
    {
        var typedResult = await UpdateAsync(entity as T);
        return typedResult.CastTo<Entity>();
    }

    public bool Delete(T entity)
    {
        return Delete(entity.Id);
    }
    public bool Delete(Guid id)
    {
        // Find checks the change tracker before querying the store; an unknown id returns false
        // without touching the context.
        var entity = DbSet.Find(id);
        if (entity == null)
            return false;

        var deletedEntity = DbSet.Remove(entity);

        var res = deletedEntity.Entity != null;
        if(res)
        {
            if(!BelongsToUnitOfWork)
            {
                // This uses the synchronous save, unlike the add and update paths.
                DbSetProvider.SaveChanges();
            }
        }

        return res;
    }

    public T Find(Guid id)
    {
        return DbSet.Find(id);
    }

    public async Task<QueryResult<Entity>> FindObjectAsync(Guid mainEntityId)
    {
        var typedResult = await FindAsync(mainEntityId);
        return typedResult.CastTo<Entity>();
    }
    public async Task<QueryResult<T>> FirstOrDefaultAsync(IExpressionBuilder condition, ActionInfo? actionInfo = null, OperationInfo? trace = null)
    {
        var conditionAsExpression = condition.CreateExpression<T, bool>();
        var entity = await DbSet.FirstOrDefaultAsync(conditionAsExpression);
        var res = new QueryResult<T>()
        {
            IsSuccess = entity != null,
            Value = entity,
        };
        return res;
    }
    public async Task<QueryResult> AnyAsync(IExpressionBuilder condition, ActionInfo? actionInfo = null, OperationInfo? trace = null)
    {
        var conditionAsExpression = condition.CreateExpression<T, bool>();
        var isAny = new QueryResult()
        {
            IsSuccess = false,
        };
        // IsSuccess carries the answer itself, for example false when no row matches, rather than
        // whether the query ran.
        isAny.IsSuccess = await DbSet.AnyAsync(conditionAsExpression);
        return isAny;
    }
    public async Task<QueryResult<List<T>>> WhereAsync(IExpressionBuilder condition, ActionInfo? actionInfo = null, OperationInfo? trace = null)
    {
        var conditionAsExpression = condition.CreateExpression<T, bool>();
        // ToListAsync returns an empty list when nothing matches, so IsSuccess is true in that
        // case.
        var entities = await DbSet.Where(conditionAsExpression).ToListAsync();
        var res = new QueryResult<List<T>>()
        {
            IsSuccess = entities != null,
            Value = entities,
        };
        return res;
    }

    public async Task<QueryResult<List<T>>> GetAllAsync(ActionInfo? actionInfo = null, OperationInfo? trace = null)
    {
        return await WhereAsync(EmptyExpression.Create());
    }
    public async Task<List<T>> ToListAsync()
    {
        return await DbSet.ToListAsync();
    }

    public void Dispose()
    {
        // Only a context this wrapper created is disposed; a shared set from a unit of work is
        // left to its owner.
        DbSetProvider?.Dispose();
    }
    public async Task<QueryResult<T>> FindAsync(Guid id, ActionInfo? actionInfo = null, OperationInfo? trace = null)
    {
        // Unlike FirstOrDefaultAsync, IsSuccess stays true even when Value comes back null, so
        // callers must test Value.
        var res = new QueryResult<T>()
        {
            IsSuccess = true,
        };

        res.Value = await DbSet.FindAsync(id);

        return res;
    }
    public async Task<QueryResult<int>> CountAsync(IExpressionBuilder condition, ActionInfo? actionInfo = null, OperationInfo? trace = null)
    {
        var conditionAsExpression = condition.CreateExpression<T, bool>();

        var res = new QueryResult<int>()
        {
            IsSuccess = true,
        };

        // The count is computed by the store from the translated condition, without loading the
        // entities.
        res.Value = await DbSet.CountAsync(conditionAsExpression);

        return res;
    }
}
