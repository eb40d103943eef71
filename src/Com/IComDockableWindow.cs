/*
 * Declares the COM interfaces for a guest window. BeginTryClose starts a close attempt and returns
 * an int, and the callback later reports the outcome with an operation id, a closed flag and an
 * HRESULT.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace QuareFen.Docking.Shared.Com;

[GeneratedComInterface]
[Guid("ef8be053-3518-4850-8d42-cf2bdec4a1ab")]
internal partial interface IComDockableWindow
{
    int BeginTryClose([MarshalUsing(typeof(UniqueComInterfaceMarshaller<IComDockableWindowTryCloseCallback>))] IComDockableWindowTryCloseCallback callback);
    void ShowSection([MarshalUsing(typeof(BStrStringMarshaller))] string section);
}

[GeneratedComInterface]
[Guid("1448581a-1281-4532-9ae4-cba72831069a")]
internal partial interface IComDockableWindowTryCloseCallback
{
    void OnTryCloseCompleted(int operationId, int closed, int hresult);
}
