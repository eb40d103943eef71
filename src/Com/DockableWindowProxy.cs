using System.Runtime.InteropServices;

namespace QuareFen.Docking.Shared.Com;

/// <summary>
/// The host's view of the guest's window, over the IComDockableWindow handed in through
/// SetDockableWindow.
/// </summary>
internal sealed class DockableWindowProxy : IDockableWindow
{
    private readonly IComDockableWindow remoteWindow;

    internal DockableWindowProxy(IComDockableWindow remoteWindow)
    {
        this.remoteWindow = remoteWindow ?? throw new ArgumentNullException(nameof(remoteWindow));
    }

    /// <summary>
    /// Each call has a callback of its own, so the outcome it receives is its own operation's,
    /// even when the guest calls back before BeginTryClose has returned.
    /// </summary>
    public Task<bool> TryClose()
    {
        var completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        remoteWindow.BeginTryClose(new TryCloseCallbackStub((_, closed, hresult) =>
        {
            if (hresult < 0)
                completion.TrySetException(Marshal.GetExceptionForHR(hresult)!);
            else
                completion.TrySetResult(closed != 0);
        }));
        return completion.Task;
    }

    public void ShowSection(string section) => remoteWindow.ShowSection(section);
}
