using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace QuareFen.Docking.Shared.Com;

[GeneratedComInterface]
[Guid("9c3f5a27-6d41-4b8e-a0f2-3e7d91c45b68")]
internal partial interface IComGuestApplication
{
}
