namespace QuareFen.Docking.Shared;

/// <summary>
/// Host-side tab view of a guest, fed by DockHostSiteStub after COM values become managed types.
/// </summary>
public interface IDockHostSite
{
    void SetGuest(IGuestApplication guestApplication);
    void SetDockableWindow(IDockableWindow window);
    void SetWindowHandle(IHwnd handle);
    void SetTitle(string title);
    void SetCommandLine(string commandLine);
    void SetLoadProgress(int value, int total);
    void SetLoadPhase(TabLoadPhase phase);
    void RequestActivation();
    void SetGuestModal(bool isModal);
    void RequestPinnedGuestSection(string section);
    void SetIsCloudFile(bool isCloudFile);
    void SetIsModified(bool isModified);
}

public interface IHwnd
{
    nint Handle { get; }
}

public interface IDockableWindow
{
    /// <summary>
    /// Resolves to true only when the guest agreed to close.
    /// </summary>
    Task<bool> TryClose();
    void ShowSection(string section);
}

/// <summary>
/// The guest program as the host's tab holds it; the tab calls no member of it yet.
/// </summary>
public interface IGuestApplication
{
}
