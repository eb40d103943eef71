/*
 * Wraps a guest's COM interface as the IGuestApplication a tab holds, and rejects null at
 * construction.
 */
namespace QuareFen.Docking.Shared.Com;

internal sealed class GuestApplicationProxy : IGuestApplication
{
    private readonly IComGuestApplication remoteGuestApplication;

    internal GuestApplicationProxy(IComGuestApplication remoteGuestApplication)
    {
        this.remoteGuestApplication = remoteGuestApplication ?? throw new ArgumentNullException(nameof(remoteGuestApplication));
    }
}
