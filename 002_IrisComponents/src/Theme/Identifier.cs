/*
 * Produces string ids that start with "f". With no context active, the id is random hex cut to the
 * requested length. While an `IdentifierContext` is alive on the current thread, ids come from
 * that context's counter instead. This makes them repeatable (f0000, f0001, …). Contexts stack per
 * thread, and the newest one wins.
 */
using System.Runtime.CompilerServices;

namespace Iris.Components.Theme;

public static class Identifier
{
    private static readonly Random _rnd = Random.Shared;
    
    /// <summary>
    /// The index is formatted with at least four digits: 0 gives "f0000" and 12345 gives "f12345".
    /// Dispose the context to stop using it.
    /// </summary>
    public static IdentifierContext SequentialContext()
    {
        return new IdentifierContext(n => $"f{n:0000}");
    }

    /// <summary>
    /// `length` includes the leading "f".
    /// </summary>
    public static string NewId(int length = 8)
    {
        if (IdentifierContext.Current is null)
        {
            if (length > 16)
                throw new ArgumentOutOfRangeException(nameof(length), "length must be less than 16");

            // "f" plus 8 or 16 hex digits is cut to length, so 4 gives "f" and 3 digits and 12 gives
            // "f" and 11 digits.
            return length <= 8 ? 
                $"f{_rnd.Next():x8}".Substring(0, length)
                : $"f{_rnd.Next():x8}{_rnd.Next():x8}".Substring(0, length);
        }
        
        return IdentifierContext.Current.GenerateId();
    }
}

public sealed class IdentifierContext : IDisposable
{
    public IdentifierContext(Func<uint, string> newId)
    {
        // Pushing in the constructor makes a new context current on this thread immediately.
        _threadScopeStack.Value?.Push(this);
        NewId = newId;
        CurrentIndex = 0;
    }

    private static readonly ThreadLocal<Stack<IdentifierContext>> _threadScopeStack =
        new(() => new Stack<IdentifierContext>());

    public static IdentifierContext? Current
    {
        get
        {
            if (_threadScopeStack.Value is null || _threadScopeStack.Value.Count == 0)
                return null;

            return _threadScopeStack.Value?.Peek();
        }
    }

    private uint CurrentIndex { get; set; }
    private Func<uint, string> NewId { get; init; }

    internal string GenerateId()
    {
        // Uses the current index, then advances it. At 99999999 it wraps back to 0.
        var id = NewId.Invoke(CurrentIndex);
        CurrentIndex++;
        if (CurrentIndex >= 99999999)
            CurrentIndex = 0;
        return id;
    }


    public void Dispose()
    {
        // Pops whatever context is on top, so nested contexts need disposing in reverse order of
        // creation.
        _threadScopeStack.Value?.TryPop(out IdentifierContext? context);
    }
}
