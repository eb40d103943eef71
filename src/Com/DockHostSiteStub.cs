/*
 * Receives a guest's inbound COM calls for one tab and forwards them to an IDockHostSite.
 * Interface arguments are wrapped in proxies, int flags become bools and null strings become
 * empty. The guest, the dockable window and a nonzero window handle can be reported in any order.
 * Once all three have arrived, completeRegistration runs exactly once. A lock guards the flags,
 * and the callback itself runs outside that lock.
 */
using System.Runtime.InteropServices.Marshalling;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Docking.Shared.Com;

[GeneratedComClass]
internal sealed partial class DockHostSiteStub : IComDockHostSite
{
    /// <summary>
    /// Invoked at most once, and only after all three reports have arrived.
    /// </summary>
    private readonly Action completeRegistration;
    /// <summary>
    /// Called on every GetLaunchContainer request, so the value is never cached here.
    /// </summary>
    private readonly Func<nint> launchContainerProvider;
    private readonly IDockHostSite tab;
    private readonly ILogger logger;
    /// <summary>
    /// Used only to tell tabs apart in log lines.
    /// </summary>
    private readonly string diagnosticTag;
    /// <summary>
    /// Guards the four flags so a report and the check in CompleteIfReported cannot interleave.
    /// </summary>
    private readonly object syncRoot = new();
    private bool guestReported;
    private bool windowReported;
    private bool handleReported;
    /// <summary>
    /// Set under the lock before the callback runs, so two reports finishing at the same time
    /// cannot both register.
    /// </summary>
    private bool registered;

    public DockHostSiteStub(Action completeRegistration, Func<nint> launchContainerProvider, IDockHostSite tab, string diagnosticTag, ILogger logger)
    {
        this.completeRegistration = completeRegistration ?? throw new ArgumentNullException(nameof(completeRegistration));
        this.launchContainerProvider = launchContainerProvider ?? throw new ArgumentNullException(nameof(launchContainerProvider));
        this.tab = tab ?? throw new ArgumentNullException(nameof(tab));
        this.diagnosticTag = diagnosticTag ?? throw new ArgumentNullException(nameof(diagnosticTag));
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public nint GetLaunchContainer()
    {
        nint launchContainer = launchContainerProvider();
        logger.LogInfo($"[TabbedWindows] DockHostSiteStub served launch container 0x{launchContainer:X} tab={diagnosticTag}.");
        return launchContainer;
    }

    public void SetGuest(IComGuestApplication? guestApplication)
    {
        // A null guest throws before the tab is touched or the flag is set, so registration stays
        // pending.
        ArgumentNullException.ThrowIfNull(guestApplication);
        logger.LogInfo($"[TabbedWindows] DockHostSiteStub inbound SetGuest tab={diagnosticTag}.");
        // The tab receives the proxy before the flag is set, so by the time registration runs the
        // tab already holds the guest.
        tab.SetGuest(new GuestApplicationProxy(guestApplication));
        lock (syncRoot)
        {
            guestReported = true;
        }

        CompleteIfReported();
    }

    public void SetDockableWindow(IComDockableWindow? window)
    {
        ArgumentNullException.ThrowIfNull(window);
        logger.LogInfo($"[TabbedWindows] DockHostSiteStub inbound SetDockableWindow tab={diagnosticTag}.");
        tab.SetDockableWindow(new DockableWindowProxy(window));
        lock (syncRoot)
        {
            windowReported = true;
        }

        CompleteIfReported();
    }

    public void SetWindowHandle(nint handle)
    {
        logger.LogInfo($"[TabbedWindows] DockHostSiteStub inbound SetWindowHandle 0x{handle:X} tab={diagnosticTag}.");
        // The tab gets every handle, even zero, but only a nonzero one counts toward registration.
        // With |=, a later zero never clears it: 0x1A2B followed by 0 stays reported.
        tab.SetWindowHandle(new WindowsHwnd(handle));
        lock (syncRoot)
        {
            handleReported |= handle != nint.Zero;
        }

        CompleteIfReported();
    }

    /// <summary>
    /// A null BSTR from the caller becomes an empty string.
    /// </summary>
    public void SetTitle(string? title) => tab.SetTitle(title ?? string.Empty);

    public void SetCommandLine(string? commandLine) => tab.SetCommandLine(commandLine ?? string.Empty);

    public void SetLoadProgress(int value, int total) => tab.SetLoadProgress(value, total);

    public void SetLoadPhase(int phase)
    {
        // Undefined numbers fall back to Loading. For example, 1 maps to Downloading, while 7 or
        // -1 map to Loading.
        var typedPhase = Enum.IsDefined(typeof(TabLoadPhase), phase) ? (TabLoadPhase)phase : TabLoadPhase.Loading;
        tab.SetLoadPhase(typedPhase);
    }

    public void SetGuestModal(int isModal)
    {
        logger.LogInfo($"[TabbedWindows] DockHostSiteStub inbound SetGuestModal {isModal} tab={diagnosticTag}.");
        // Any nonzero int counts as true, not just 1.
        tab.SetGuestModal(isModal != 0);
    }

    public void RequestActivation()
    {
        logger.LogInfo($"[TabbedWindows] DockHostSiteStub inbound RequestActivation tab={diagnosticTag}.");
        tab.RequestActivation();
    }

    public void RequestPinnedGuestSection(string? section)
    {
        logger.LogInfo($"[TabbedWindows] DockHostSiteStub inbound RequestPinnedGuestSection '{section}' tab={diagnosticTag}.");
        tab.RequestPinnedGuestSection(section ?? string.Empty);
    }

    public void SetIsCloudFile(int isCloudFile)
    {
        logger.LogInfo($"[TabbedWindows] DockHostSiteStub inbound SetIsCloudFile {isCloudFile} tab={diagnosticTag}.");
        tab.SetIsCloudFile(isCloudFile != 0);
    }

    public void SetIsModified(int isModified)
    {
        logger.LogInfo($"[TabbedWindows] DockHostSiteStub inbound SetIsModified {isModified} tab={diagnosticTag}.");
        tab.SetIsModified(isModified != 0);
    }

    private void CompleteIfReported()
    {
        lock (syncRoot)
        {
            // Returns early if registration is already done or any of the three reports is still
            // missing.
            if (registered || !guestReported || !windowReported || !handleReported)
                return;

            registered = true;
        }

        // Runs after the lock is released, so the callback can call back into this object without
        // deadlocking.
        logger.LogInfo($"[TabbedWindows] DockHostSiteStub registering tab={diagnosticTag}.");
        completeRegistration();
    }
}
