/*
 * Exposes a local IGuestApplication as a COM class with a fixed class ID, so it can be passed
 * where an IComGuestApplication is expected.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace QuareFen.Docking.Shared.Com;

[GeneratedComClass]
[Guid("e4d8a3f1-2b96-4c07-9153-7a6e1f4b8d2c")]
internal sealed partial class GuestApplicationStub : IComGuestApplication
{
    private readonly IGuestApplication guestApplication;

    internal GuestApplicationStub(IGuestApplication guestApplication)
    {
        this.guestApplication = guestApplication ?? throw new ArgumentNullException(nameof(guestApplication));
    }
}
