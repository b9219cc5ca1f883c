/*
 * Walks one SQLite file through the wrapper's add, update, query and delete calls, printing each
 * result. Wrappers given the container write through to the file, so a second wrapper reads their
 * changes. The last block builds a wrapper over one context's DbSet to show that its adds stay
 * pending until that context saves. StockAbove supplies the filter expressions.
 */
using System.Linq.Expressions;
using Common.Lib.Core;
using Common.Lib.DataAcces.EFCore;
using Common.Lib.Infrastructure;
using Common.Lib.Infrastructure.Resolvers;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

// Creating the container deletes and recreates the database, so every run starts with no items.
var depCon = ItemsContext.CreateContainer(Path.Combine(Path.GetTempPath(), "common-lib-example.db"));
using var items = new SingleDbSetEFWrapper<Item>() { DepCon = depCon };
var apple = items.Add(new Item() { Name = "apple", Stock = 3 });
var pear = (await items.AddAsync(new Item() { Name = "pear", Stock = 10 })).Value!;
Console.WriteLine($"Added: {apple.Name} ({apple.Stock}), {pear.Name} ({pear.Stock})");

// A new, untracked Item that carries apple's Id; only Stock differs, going from 3 to 7.
await items.UpdateAsync(new Item() { Id = apple.Id, Name = "apple", Stock = 7 });
using var reader = new SingleDbSetEFWrapper<Item>() { DepCon = depCon };
Console.WriteLine($"Updated apple, read back by another context: stock {reader.Find(apple.Id).Stock}");

// After the update apple has 7 and pear 10, so both match, and the count printed below is 2.
var aboveFive = new StockAbove(5);
var found = (await reader.WhereAsync(aboveFive)).Value!;
Console.WriteLine($"Where stock > 5: {string.Join(", ", found.Select(i => $"{i.Name} ({i.Stock})"))}");
var first = await reader.FirstOrDefaultAsync(new StockAbove(8));
// No item exceeds 20, so this result reports IsSuccess false.
var none = await reader.FirstOrDefaultAsync(new StockAbove(20));
Console.WriteLine($"First with stock > 8: {first.Value?.Name}; with stock > 20: success {none.IsSuccess}");
Console.WriteLine($"Any with stock > 5: {(await reader.AnyAsync(aboveFive)).IsSuccess}, count: {(await reader.CountAsync(aboveFive)).Value}");
var all = (await reader.GetAllAsync()).Value!;
Console.WriteLine($"All: {all.Count} items; enumerated: {string.Join(", ", reader.Select(i => i.Name))}");

// The first delete finds pear and prints True; the second finds nothing and prints False.
Console.WriteLine($"Delete pear: {items.Delete(pear.Id)}; again: {items.Delete(pear.Id)}");

using (var context = depCon.ResolveAndConstruct<CommonEfDbContext>())
{
    var unit = new SingleDbSetEFWrapper<Item>(context.ResolveDbSet<Item>());
    await unit.AddAsync(new Item() { Name = "plum", Stock = 1 });
    // This reads through a separate wrapper: only apple remains, so the count is 1 before the save
    // and 2 after it.
    var before = (await reader.CountAsync(EmptyExpression.Create())).Value;
    context.SaveChanges();
    Console.WriteLine($"Unit of work added plum: stored {before} items before save, {(await reader.CountAsync(EmptyExpression.Create())).Value} after");
}

public class Item : Entity
{
    public string Name { get; set; } = "";
    public int Stock { get; set; }
}

public class ItemsContext(DbContextOptions options) : CommonEfDbContext(options)
{
    public DbSet<Item> Items => Set<Item>();

    public static DependencyContainer CreateContainer(string path)
    {
        var services = new ServiceCollection()
            .AddDbContext<CommonEfDbContext, ItemsContext>(o => o.UseSqlite($"Data Source={path}"), ServiceLifetime.Transient);
        var output = new DependencyContainer(services.BuildServiceProvider());
        using var context = output.ResolveAndConstruct<CommonEfDbContext>();
        context.Database.EnsureDeleted();
        context.Database.EnsureCreated();
        return output;
    }
}

public class StockAbove(int min) : IExpressionBuilder
{
    public Expression<Func<T, TResult>> CreateExpression<T, TResult>()
    {
        Expression<Func<Item, bool>> output = i => i.Stock > min;
        // The cast holds only when T is Item and TResult is bool; any other pair throws
        // InvalidCastException.
        return (Expression<Func<T, TResult>>)(object)output;
    }
}
