using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace QuareFen.Docking.Shared.Com;

/// <summary>
/// Exposes the guest's window to COM as IComDockableWindow.
/// </summary>
[GeneratedComClass]
[Guid("b7a2e9d4-5c18-4f63-8e0b-2d94a6f17c35")]
internal sealed partial class DockableWindowStub : IComDockableWindow
{
    private readonly IDockableWindow window;
    private int lastOperationId;

    internal DockableWindowStub(IDockableWindow window)
    {
        this.window = window ?? throw new ArgumentNullException(nameof(window));
    }

    /// <summary>
    /// Starts the window's TryClose and reports its outcome to the callback under the id returned
    /// here: closed 1 or 0 with hresult 0, or closed 0 with the failure's HResult.
    /// </summary>
    public int BeginTryClose(IComDockableWindowTryCloseCallback callback)
    {
        ArgumentNullException.ThrowIfNull(callback);
        int operationId = Interlocked.Increment(ref lastOperationId);
        window.TryClose().ContinueWith(
            closing => callback.OnTryCloseCompleted(
                operationId,
                closing.IsCompletedSuccessfully && closing.Result ? 1 : 0,
                closing.Exception?.InnerException?.HResult ?? 0),
            TaskScheduler.Default);
        return operationId;
    }

    public void ShowSection(string section) => window.ShowSection(section);
}
