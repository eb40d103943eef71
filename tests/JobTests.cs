/*
 * Runs the whole path between one host tab and its guest. Each test builds a fresh Joined,
 * connects, and checks that announcements, reports and requests reach the tab and that TryClose
 * and ShowSection reach the guest's window. Parallel runs are off because ConnectToSite sets
 * DockGuestRegistration.Current, which every report and request uses.
 */
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace QuareFen.Docking.Shared.Tests;

public class JobTests
{
    [Fact]
    public void ConnectToSite_ReturnsTheHostsLaunchContainer()
    {
        var joined = new Joined(container: 0x5150);

        Assert.Equal(0x5150, joined.Connection.LaunchContainer);
        // ConnectToSite also makes this connection current, and the static reports and requests
        // depend on that.
        Assert.Same(joined.Connection.Site, DockGuestRegistration.Current?.Site);
    }

    [Fact]
    public void Announce_HandsEverythingToTheTabAndCompletesRegistrationOnce()
    {
        var joined = new Joined();

        joined.Announce();

        Assert.NotNull(joined.Tab.Window);
        Assert.NotNull(joined.Tab.Guest);
        Assert.Equal(0x77, joined.Tab.Handle);
        Assert.Equal("Report.txt", joined.Tab.Title);
        Assert.Equal("guest.exe Report.txt", joined.Tab.CommandLine);
        // Announce supplies guest, window and the non-zero handle 0x77, so the completion callback
        // fires exactly once.
        Assert.Equal(1, joined.Completions);
    }

    [Fact]
    public void Reports_ReachTheTab()
    {
        // No Announce is needed; reports reach the tab of the latest connection.
        var tab = new Joined().Tab;

        DockGuestRegistration.ReportTitle("Renamed.txt");
        DockGuestRegistration.ReportCommandLine("guest.exe Renamed.txt");
        DockGuestRegistration.ReportLoadProgress(3, 8);
        DockGuestRegistration.ReportLoadPhase(TabLoadPhase.Creating);
        DockGuestRegistration.ReportModal(true);
        DockGuestRegistration.ReportIsCloudFile(true);
        DockGuestRegistration.ReportIsModified(true);

        Assert.Equal("Renamed.txt", tab.Title);
        Assert.Equal("guest.exe Renamed.txt", tab.CommandLine);
        Assert.Equal((3, 8), tab.Progress);
        Assert.Equal(TabLoadPhase.Creating, tab.Phase);
        Assert.True(tab.Modal);
        Assert.True(tab.CloudFile);
        Assert.True(tab.Modified);
    }

    [Fact]
    public void TryRequestHostTabActivation_ReachesTheTab()
    {
        var tab = new Joined().Tab;

        Assert.True(DockGuestRegistration.TryRequestHostTabActivation());
        Assert.Equal(1, tab.Activations);
    }

    [Fact]
    public void TryRequestPinnedGuestSection_ReachesTheTab()
    {
        var tab = new Joined().Tab;

        Assert.True(DockGuestRegistration.TryRequestPinnedGuestSection("Layers"));
        Assert.Equal("Layers", tab.Section);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public async Task TryClose_FromTheHost_IsTheGuestsAnswer(bool agrees)
    {
        var joined = new Joined();
        // TryClose runs on the host's view of the window, crosses to TestWindow and returns
        // through a callback. Both answers are checked, so a constant result would fail.
        joined.Announce(() => Task.FromResult(agrees));

        Assert.Equal(agrees, await joined.Tab.Window!.TryClose());
    }

    [Fact]
    public void ShowSection_FromTheHost_ReachesTheGuestsWindow()
    {
        var joined = new Joined();
        TestWindow window = joined.Announce();

        joined.Tab.Window!.ShowSection("Properties");

        Assert.Equal("Properties", window.Section);
    }
}
