using System.Runtime.InteropServices;
using QuareFen.Docking.Shared.Com;

namespace QuareFen.Docking.Shared.ComInterop;

/// <summary>
/// Names the universal marshaler as proxy and stub of the docking interfaces, which carry only
/// ints, BSTRs and interface pointers.
/// </summary>
internal static partial class InProcessProxyStubRegistrar
{
    private static readonly Guid UniversalMarshalerClsid = new("00020424-0000-0000-C000-000000000046");
    private static readonly Lazy<bool> registration = new(RegisterAll);

    /// <summary>
    /// Registers once per process; callers on other threads wait for the first.
    /// </summary>
    public static void Register() => _ = registration.Value;

    private static bool RegisterAll()
    {
        Guid[] iids =
        [
            ComDockHostSiteIid.Value,
            typeof(IComDockableWindow).GUID,
            typeof(IComDockableWindowTryCloseCallback).GUID,
            typeof(IComGuestApplication).GUID,
        ];
        foreach (Guid iid in iids)
        {
            Marshal.ThrowExceptionForHR(CoRegisterPSClsid(in iid, in UniversalMarshalerClsid));
        }

        return true;
    }

    [LibraryImport("ole32")]
    private static partial int CoRegisterPSClsid(in Guid iid, in Guid clsid);
}
