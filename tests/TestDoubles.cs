/*
 * Test doubles for both programs: RecordingTab plays the host's tab, TestWindow and TestGuest play
 * the guest, TestLogger collects warnings, and Joined connects a tab to a guest through a real
 * packet. Joined's constructor creates the packet and connects; Announce then hands the guest side
 * to the site.
 */
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Docking.Shared.Tests;

/// <summary>The host's tab: records what reaches it, and throws Failure from the two requests when set.</summary>
internal sealed class RecordingTab : IDockHostSite
{
    /// <summary>
    /// Each field stays null until its setter runs, so tests can tell a value that never arrived
    /// from an empty one.
    /// </summary>
    public IGuestApplication? Guest;
    public IDockableWindow? Window;
    public nint? Handle;
    public string? Title, CommandLine, Section;
    public (int Value, int Total)? Progress;
    public TabLoadPhase? Phase;
    public bool? Modal, CloudFile, Modified;
    public int Activations;
    /// <summary>
    /// Thrown only by the two request methods; the setters ignore it.
    /// </summary>
    public Exception? Failure;

    public void SetGuest(IGuestApplication guestApplication) => Guest = guestApplication;
    public void SetDockableWindow(IDockableWindow window) => Window = window;
    public void SetWindowHandle(IHwnd handle) => Handle = handle.Handle;
    public void SetTitle(string title) => Title = title;
    public void SetCommandLine(string commandLine) => CommandLine = commandLine;
    public void SetLoadProgress(int value, int total) => Progress = (value, total);
    public void SetLoadPhase(TabLoadPhase phase) => Phase = phase;
    public void SetGuestModal(bool isModal) => Modal = isModal;
    public void SetIsCloudFile(bool isCloudFile) => CloudFile = isCloudFile;
    public void SetIsModified(bool isModified) => Modified = isModified;

    public void RequestActivation()
    {
        if (Failure is not null) throw Failure;
        Activations++;
    }

    public void RequestPinnedGuestSection(string section)
    {
        if (Failure is not null) throw Failure;
        Section = section;
    }
}

internal sealed class TestLogger : ILogger
{
    /// <summary>
    /// Both LogWarn overloads record only the message, and LogInfo is dropped, so Warnings counts
    /// warnings alone.
    /// </summary>
    public readonly List<string> Warnings = [];

    public void LogInfo(string message) { }
    public void LogWarn(string message) => Warnings.Add(message);
    public void LogWarn(string message, Exception exception) => Warnings.Add(message);
}

/// <summary>A host tab connected to a guest the way the two programs join them.</summary>
internal sealed class Joined
{
    public readonly RecordingTab Tab = new();
    public readonly TestLogger Logger = new();
    public readonly DockHostSiteConnection Connection;
    /// <summary>
    /// Incremented with Interlocked by the host's completion callback; tests read it to count
    /// completions.
    /// </summary>
    public int Completions;

    /// <summary>
    /// The default container is non-zero because a zero container makes ConnectToSite throw.
    /// </summary>
    public Joined(nint container = 0x4711)
    {
        string packet = DockHostRegistration.CreateSitePacket(Tab, () => container, () => Interlocked.Increment(ref Completions), "test", Logger);
        Connection = DockGuestRegistration.ConnectToSite(packet, Logger);
    }

    public TestWindow Announce(Func<Task<bool>>? tryClose = null)
    {
        var window = new TestWindow(tryClose ?? (() => Task.FromResult(true)));
        // 0x77 is non-zero, so together with the guest and window this completes registration.
        DockGuestRegistration.Announce(Connection.Site, new TestGuest(), window, new WindowsHwnd(0x77), "Report.txt", "guest.exe Report.txt", Logger);
        return window;
    }
}

internal sealed class TestGuest : IGuestApplication;

/// <summary>The guest's window: answers TryClose with the given task and records the section shown.</summary>
internal sealed class TestWindow(Func<Task<bool>> tryClose) : IDockableWindow
{
    public string? Section;

    /// <summary>
    /// Returns the given task as it is, so a faulted task reaches the stub as a failure.
    /// </summary>
    public Task<bool> TryClose() => tryClose();
    public void ShowSection(string section) => Section = section;
}
