// One process plays both programs over the ole32 stand-in: the host's tab, then the guest that docks into it.
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Docking.Shared;

// One logger serves both sides: the host's site and the guest's connection both write through it,
// so their messages interleave on the console.
var logger = new ConsoleLogger();
// The tab keeps only the window it receives, and the host side later drives that window to show a
// section and to try closing.
var tab = new PrintingTab();

// The host program: its tab's site as a packet, handed to the guest it launches.
string packet = DockHostRegistration.CreateSitePacket(tab, () => 0x1F00, () => Console.WriteLine("host: registration complete"), "example", logger);

// The guest program.
using DockHostSiteConnection connection = DockGuestRegistration.ConnectToSite(packet, logger);
// LaunchContainer carries the value that the host's provider returned, so this prints 0x1F00.
Console.WriteLine($"guest: connected, launch container 0x{connection.LaunchContainer:X}");
// Guest, window, the non-zero handle 0x2A0, title and command line all reach the tab. Once guest,
// window and a non-zero handle are present, the host's completion callback prints its line once.
DockGuestRegistration.Announce(connection.Site, new ExampleGuest(), new ExampleWindow(), new WindowsHwnd(0x2A0), "Report.txt", "guest.exe Report.txt", logger);
// The reports take no site argument; they go through the connection that ConnectToSite made
// current.
DockGuestRegistration.ReportLoadProgress(5, 10);
DockGuestRegistration.ReportLoadPhase(TabLoadPhase.Creating);
DockGuestRegistration.ReportIsModified(true);
// Both requests print true here because the tab's methods return without throwing; with no current
// connection or a throwing tab they give false.
Console.WriteLine($"guest: activation requested: {DockGuestRegistration.TryRequestHostTabActivation()}");
Console.WriteLine($"guest: pinned section requested: {DockGuestRegistration.TryRequestPinnedGuestSection("Layers")}");

// The host again, on the window that its tab received.
tab.Window!.ShowSection("Properties");
// The tab's window forwards TryClose to ExampleWindow, whose answer true comes back through a
// callback, so this prints True.
Console.WriteLine($"host: TryClose returned {await tab.Window.TryClose()}");

sealed class ConsoleLogger : ILogger
{
    public void LogInfo(string message) => Console.WriteLine($"info: {message}");
    public void LogWarn(string message) => Console.WriteLine($"warn: {message}");
    public void LogWarn(string message, Exception exception) => Console.WriteLine($"warn: {message} {exception.Message}");
}

sealed class PrintingTab : IDockHostSite
{
    /// <summary>
    /// Null until the guest's SetDockableWindow arrives; the ShowSection call above relies on
    /// Announce having run first.
    /// </summary>
    public IDockableWindow? Window;

    public void SetGuest(IGuestApplication guestApplication) => Console.WriteLine("tab: guest received");
    public void SetDockableWindow(IDockableWindow window)
    {
        Window = window;
        Console.WriteLine("tab: window received");
    }

    public void SetWindowHandle(IHwnd handle) => Console.WriteLine($"tab: handle 0x{handle.Handle:X}");
    public void SetTitle(string title) => Console.WriteLine($"tab: title '{title}'");
    public void SetCommandLine(string commandLine) => Console.WriteLine($"tab: command line '{commandLine}'");
    public void SetLoadProgress(int value, int total) => Console.WriteLine($"tab: load progress {value}/{total}");
    public void SetLoadPhase(TabLoadPhase phase) => Console.WriteLine($"tab: load phase {phase}");
    public void RequestActivation() => Console.WriteLine("tab: activation requested");
    public void SetGuestModal(bool isModal) => Console.WriteLine($"tab: modal {isModal}");
    public void RequestPinnedGuestSection(string section) => Console.WriteLine($"tab: pinned section '{section}' requested");
    public void SetIsCloudFile(bool isCloudFile) => Console.WriteLine($"tab: cloud file {isCloudFile}");
    public void SetIsModified(bool isModified) => Console.WriteLine($"tab: modified {isModified}");
}

sealed class ExampleGuest : IGuestApplication;

sealed class ExampleWindow : IDockableWindow
{
    public Task<bool> TryClose() => Task.FromResult(true);
    public void ShowSection(string section) => Console.WriteLine($"guest: section '{section}' shown");
}
