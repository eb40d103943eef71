/*
 * Releases a COM object's wrapper on the first Dispose only: Interlocked.Exchange takes the field
 * and clears it, so later or concurrent calls see null.
 */
using System.Runtime.InteropServices.Marshalling;

namespace QuareFen.Docking.Shared.ComInterop;

/// <summary>
/// Releases a COM object's wrapper when disposed.
/// </summary>
internal sealed class ComReleaseHandle : IDisposable
{
    private ComObject? comObject;

    private ComReleaseHandle(ComObject comObject)
    {
        this.comObject = comObject;
    }

    public static IDisposable Create(object comObject) => new ComReleaseHandle((ComObject)comObject);

    public void Dispose() => Interlocked.Exchange(ref comObject, null)?.FinalRelease();
}
