namespace QuareFen.Core.Contracts;

/// <summary>
/// Hands a value to a new owner, with what releases it.
/// </summary>
public static class Ownership
{
    public static Owned<T> Transfer<T>(T value, IDisposable releaseHandle) => new(value, releaseHandle);

    /// <summary>
    /// Without a release handle the owner disposes the value itself when it is IDisposable.
    /// </summary>
    public static Owned<T> Transfer<T>(T value) => new(value, value as IDisposable);
}

public sealed class Owned<T> : IDisposable
{
    private IDisposable? releaseHandle;

    internal Owned(T value, IDisposable? releaseHandle)
    {
        Value = value;
        this.releaseHandle = releaseHandle;
    }

    public T Value { get; }

    public void Dispose() => Interlocked.Exchange(ref releaseHandle, null)?.Dispose();
}
