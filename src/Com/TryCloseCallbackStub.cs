/*
 * Receives a close attempt's outcome over COM and passes the operation id, closed flag and HRESULT
 * unchanged to the delegate. That delegate must not be null.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace QuareFen.Docking.Shared.Com;

[GeneratedComClass]
[Guid("5866deec-38c3-42db-a95e-cbc3226a6989")]
internal sealed partial class TryCloseCallbackStub : IComDockableWindowTryCloseCallback
{
    private readonly Action<int, int, int> completed;

    internal TryCloseCallbackStub(Action<int, int, int> completed)
    {
        this.completed = completed ?? throw new ArgumentNullException(nameof(completed));
    }

    public void OnTryCloseCompleted(int operationId, int closed, int hresult) => completed(operationId, closed, hresult);
}
