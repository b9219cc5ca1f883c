/*
 * xUnit tests of the entity wrapper against one SQLite file. xUnit builds a new class instance for
 * each test, so the field initializer recreates the database and every test starts empty. All
 * tests share one file path and rely on xUnit running the tests of a class one at a time, which is
 * its default.
 */
using Common.Lib.DataAcces.EFCore;
using Common.Lib.Infrastructure.Resolvers;
using Xunit;

public class WrapperTests
{
    private readonly DependencyContainer _depCon =
        ItemsContext.CreateContainer(Path.Combine(Path.GetTempPath(), "common-lib-tests.db"));

    /// <summary>
    /// Each wrapper built this way is given the shared container.
    /// </summary>
    private SingleDbSetEFWrapper<Item> NewWrapper() => new() { DepCon = _depCon };

    [Fact]
    public void AddedEntityIsFoundThroughAnotherContextUntilDisposed()
    {
        var added = NewWrapper().Add(new Item() { Name = "apple", Stock = 3 });
        var other = NewWrapper();
        Assert.Equal("apple", other.Find(added.Id).Name);
        other.Dispose();
        // Once disposed, any query on the wrapper throws ObjectDisposedException.
        Assert.Throws<ObjectDisposedException>(() => other.Count());
    }

    [Fact]
    public async Task UpdateStoresChangedValueOfDetachedEntity()
    {
        var wrapper = NewWrapper();
        var added = wrapper.Add(new Item() { Name = "apple", Stock = 3 });
        await wrapper.UpdateAsync(new Item() { Id = added.Id, Name = "apple", Stock = 7 });
        Assert.Equal(7, NewWrapper().Find(added.Id).Stock);
        // An item whose Id matches no stored row cannot be updated, so the result reports failure.
        Assert.False((await wrapper.UpdateAsync(new Item() { Name = "missing" })).IsSuccess);
    }

    [Fact]
    public void DeleteByIdRemovesOnce()
    {
        var wrapper = NewWrapper();
        var added = wrapper.Add(new Item() { Name = "apple" });
        Assert.True(wrapper.Delete(added.Id));
        Assert.False(wrapper.Delete(added.Id));
        Assert.Null(NewWrapper().Find(added.Id));
    }

    [Fact]
    public async Task ConditionFiltersQueriesAndReadAllReturnsAll()
    {
        var wrapper = NewWrapper();
        wrapper.Add(new Item() { Name = "apple", Stock = 3 });
        wrapper.Add(new Item() { Name = "pear", Stock = 10 });
        var aboveFive = new StockAbove(5);
        Assert.Equal("pear", Assert.Single((await wrapper.WhereAsync(aboveFive)).Value!).Name);
        Assert.Equal("pear", (await wrapper.FirstOrDefaultAsync(aboveFive)).Value!.Name);
        // The filter is strict: pear's stock of 10 doesn't exceed 10, and no match reports
        // IsSuccess false.
        Assert.False((await wrapper.FirstOrDefaultAsync(new StockAbove(10))).IsSuccess);
        Assert.True((await wrapper.AnyAsync(aboveFive)).IsSuccess);
        // AnyAsync reports its answer through IsSuccess.
        Assert.False((await wrapper.AnyAsync(new StockAbove(10))).IsSuccess);
        Assert.Equal(1, (await wrapper.CountAsync(aboveFive)).Value);
        Assert.Equal(2, (await wrapper.GetAllAsync()).Value!.Count);
        Assert.Equal(2, (await wrapper.ToListAsync()).Count);
        Assert.Equal(2, wrapper.Count());
    }

    [Fact]
    public async Task UnitOfWorkStoresNothingUntilContextSaves()
    {
        using var context = _depCon.ResolveAndConstruct<CommonEfDbContext>();
        // Both overloads return the same DbSet instance from one context.
        Assert.Same(context.ResolveDbSet<Item>(), context.ResolveDbSet(typeof(Item).FullName!));
        var unit = new SingleDbSetEFWrapper<Item>(context.ResolveDbSet<Item>());
        await unit.AddAsync(new Item() { Name = "plum" });
        // Disposing the wrapper leaves the plum pending in the context, which still saves it
        // later.
        unit.Dispose();
        var reader = NewWrapper();
        // The reader uses its own context and sees nothing until SaveChanges runs.
        Assert.Empty(await reader.ToListAsync());
        context.SaveChanges();
        Assert.Single(await reader.ToListAsync());
    }

    [Fact]
    public void GetChangesListsOnlyPropertiesThatDifferFromParent()
    {
        var stored = new Item() { Name = "apple", Stock = 3 };
        var changed = new Item() { Id = stored.Id, Name = "apple", Stock = 7, ParentEntity = stored };
        // Only Stock differs from the parent (7 against 3); Id and Name are equal.
        Assert.Equal(["Stock"], changed.GetChanges().Changes.Keys);
        // With no parent, all three mapped writable properties count; ParentEntity is NotMapped
        // and skipped.
        Assert.Equal(3, stored.GetChanges().Changes.Count);
    }
}
