/*
 * Pins the edge rules of docking: when registration completes, how undefined or null inputs arrive
 * at the tab, what ConnectToSite rejects, and how requests behave without a connection or with a
 * throwing tab.
 */
namespace QuareFen.Docking.Shared.Tests;

public class RuleTests
{
    [Fact]
    public void Registration_CompletesOnceAfterGuestWindowAndNonZeroHandle_InAnyOrder()
    {
        var joined = new Joined();
        IDockHostSite site = joined.Connection.Site;
        var window = new TestWindow(() => Task.FromResult(true));

        // A zero handle does not count: after it, guest and window leave registration incomplete
        // until 0x77 arrives.
        site.SetWindowHandle(new WindowsHwnd(0));
        site.SetGuest(new TestGuest());
        site.SetDockableWindow(window);
        Assert.Equal(0, joined.Completions);

        site.SetWindowHandle(new WindowsHwnd(0x77));
        Assert.Equal(1, joined.Completions);

        site.SetWindowHandle(new WindowsHwnd(0));
        site.SetGuest(new TestGuest());
        // Registration completes only once; later zero handles and guests add nothing.
        Assert.Equal(1, joined.Completions);

        var later = new Joined();
        later.Connection.Site.SetWindowHandle(new WindowsHwnd(0x77));
        // Once a non-zero handle has arrived, a later zero does not undo it: the guest arriving
        // last still completes registration.
        later.Connection.Site.SetWindowHandle(new WindowsHwnd(0));
        later.Connection.Site.SetDockableWindow(window);
        Assert.Equal(0, later.Completions);
        later.Connection.Site.SetGuest(new TestGuest());
        Assert.Equal(1, later.Completions);
    }

    [Fact]
    public void UnknownPhase_ReachesTheTabAsLoading()
    {
        var tab = new Joined().Tab;

        // 7 names no phase, and it reaches the tab as Loading.
        DockGuestRegistration.ReportLoadPhase((TabLoadPhase)7);

        Assert.Equal(TabLoadPhase.Loading, tab.Phase);
    }

    [Fact]
    public void NullTitleAndSection_ReachTheTabAsEmpty()
    {
        var tab = new Joined().Tab;

        DockGuestRegistration.ReportTitle(null!);
        DockGuestRegistration.TryRequestPinnedGuestSection(null);

        Assert.Equal(string.Empty, tab.Title);
        Assert.Equal(string.Empty, tab.Section);
    }

    [Fact]
    public void ConnectToSite_Throws_OnABlankPacketAndWithoutAContainer()
    {
        Assert.ThrowsAny<ArgumentException>(() => DockGuestRegistration.ConnectToSite(" ", new TestLogger()));
        // A container of 0 from the host's provider makes ConnectToSite throw, so no connection
        // exists.
        Assert.Throws<InvalidOperationException>(() => new Joined(container: 0));
    }

    [Fact]
    public void WithoutAConnection_RequestsAreFalseAndReportsDoNothing()
    {
        var tab = new Joined().Tab;
        // Clearing Current cuts the reports off: requests give false and the title never reaches
        // the tab, leaving it null.
        DockGuestRegistration.Current = null;

        Assert.False(DockGuestRegistration.TryRequestHostTabActivation());
        Assert.False(DockGuestRegistration.TryRequestPinnedGuestSection("Layers"));
        DockGuestRegistration.ReportTitle("Renamed.txt");
        Assert.Null(tab.Title);
    }

    [Fact]
    public void AThrowingSite_MakesRequestsFalseAndLogsAWarning()
    {
        var joined = new Joined();
        joined.Tab.Failure = new InvalidOperationException("tab is gone");

        Assert.False(DockGuestRegistration.TryRequestHostTabActivation());
        Assert.False(DockGuestRegistration.TryRequestPinnedGuestSection("Layers"));
        // Each failed request logs one warning instead of throwing, so two requests give two
        // warnings.
        Assert.Equal(2, joined.Logger.Warnings.Count);
    }

    [Fact]
    public async Task TryClose_Faults_WhenTheGuestsTryCloseFails()
    {
        var joined = new Joined();
        joined.Announce(() => Task.FromException<bool>(new InvalidOperationException("busy")));

        await Assert.ThrowsAsync<InvalidOperationException>(() => joined.Tab.Window!.TryClose());
    }
}
