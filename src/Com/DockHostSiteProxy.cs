/*
 * Forwards each site call from the guest to the host's COM site, converting values on the way: the
 * guest and its window are wrapped in new stubs, a handle becomes its raw nint, the load phase
 * becomes an int and each bool becomes 1 or 0. Dispose releases the remote site through Owned,
 * which lets only the first call through.
 */
using QuareFen.Core.Contracts;

namespace QuareFen.Docking.Shared.Com;

/// <summary>
/// The guest's view of its host's tab: turns managed values into COM ones, the reverse of
/// DockHostSiteStub.
/// </summary>
internal sealed class DockHostSiteProxy : IDockHostSite, IDisposable
{
    private readonly Owned<IComDockHostSite> remoteSite;

    internal DockHostSiteProxy(Owned<IComDockHostSite> remoteSite)
    {
        this.remoteSite = remoteSite ?? throw new ArgumentNullException(nameof(remoteSite));
    }

    private IComDockHostSite Remote => remoteSite.Value;

    public void SetGuest(IGuestApplication guestApplication) => Remote.SetGuest(new GuestApplicationStub(guestApplication));

    public void SetDockableWindow(IDockableWindow window) => Remote.SetDockableWindow(new DockableWindowStub(window));

    public void SetWindowHandle(IHwnd handle) => Remote.SetWindowHandle(handle.Handle);

    public void SetTitle(string title) => Remote.SetTitle(title);

    public void SetCommandLine(string commandLine) => Remote.SetCommandLine(commandLine);

    public void SetLoadProgress(int value, int total) => Remote.SetLoadProgress(value, total);

    /// <summary>
    /// The cast is unchecked, so an undefined phase such as 7 crosses as 7 and is left to the host
    /// side to interpret.
    /// </summary>
    public void SetLoadPhase(TabLoadPhase phase) => Remote.SetLoadPhase((int)phase);

    public void RequestActivation() => Remote.RequestActivation();

    public void SetGuestModal(bool isModal) => Remote.SetGuestModal(isModal ? 1 : 0);

    public void RequestPinnedGuestSection(string section) => Remote.RequestPinnedGuestSection(section);

    public void SetIsCloudFile(bool isCloudFile) => Remote.SetIsCloudFile(isCloudFile ? 1 : 0);

    public void SetIsModified(bool isModified) => Remote.SetIsModified(isModified ? 1 : 0);

    public void Dispose() => remoteSite.Dispose();
}
