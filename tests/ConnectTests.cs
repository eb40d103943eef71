[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace QuareFen.Docking.Shared.Tests;

public class ConnectTests
{
    [Fact]
    public void ConnectToSite_ReturnsTheHostsLaunchContainer()
    {
        var joined = new Joined(container: 0x5150);

        Assert.Equal(0x5150, joined.Connection.LaunchContainer);
        Assert.Same(joined.Connection.Site, DockGuestRegistration.Current?.Site);
    }
}
