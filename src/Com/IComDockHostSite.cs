/*
 * Declares the COM interface a guest calls to report its state to a host tab. Strings cross as
 * BSTRs, interface arguments as unique references, and booleans as ints.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace QuareFen.Docking.Shared.Com;

internal static class ComDockHostSiteIid
{
    /// <summary>
    /// The Guid attribute needs a constant string, and Value is parsed from that same text so the
    /// two always match.
    /// </summary>
    public const string Text = "fe8b74cc-05e5-485d-b5cc-86d18f291f19";
    public static readonly Guid Value = new(Text);
}

[GeneratedComInterface]
[Guid(ComDockHostSiteIid.Text)]
internal partial interface IComDockHostSite
{
    void SetGuest([MarshalUsing(typeof(UniqueComInterfaceMarshaller<IComGuestApplication>))] IComGuestApplication guestApplication);
    nint GetLaunchContainer();
    void RequestActivation();
    void SetDockableWindow([MarshalUsing(typeof(UniqueComInterfaceMarshaller<IComDockableWindow>))] IComDockableWindow window);
    void SetWindowHandle(nint handle);
    void SetTitle([MarshalUsing(typeof(BStrStringMarshaller))] string title);
    void SetCommandLine([MarshalUsing(typeof(BStrStringMarshaller))] string commandLine);
    void SetLoadProgress(int value, int total);
    void SetLoadPhase(int phase);
    void SetGuestModal(int isModal);
    void RequestPinnedGuestSection([MarshalUsing(typeof(BStrStringMarshaller))] string section);
    void SetIsCloudFile(int isCloudFile);
    void SetIsModified(int isModified);
}
