using QuareFen.Core.Contracts;

namespace QuareFen.Docking.Shared;

/// <summary>
/// A guest's connection to its host's tab, as DockGuestRegistration.ConnectToSite opens it.
/// </summary>
public sealed class DockHostSiteConnection : IDisposable
{
    private readonly Owned<IDockHostSite> site;

    internal DockHostSiteConnection(Owned<IDockHostSite> site, nint launchContainer)
    {
        this.site = site ?? throw new ArgumentNullException(nameof(site));
        LaunchContainer = launchContainer;
    }

    public IDockHostSite Site => site.Value;

    /// <summary>
    /// The host's container window that the guest embeds its window into.
    /// </summary>
    public nint LaunchContainer { get; }

    public void Dispose() => site.Dispose();
}
