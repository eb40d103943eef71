using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace QuareFen.Docking.Shared.ComInterop;

/// <summary>
/// COM's IStream with only the slots that MarshaledInterface calls, in the vtable's order.
/// </summary>
[GeneratedComInterface]
[Guid("0000000c-0000-0000-C000-000000000046")]
internal unsafe partial interface IStream
{
    void Read(byte* buffer, uint count, uint* read);
    void Write(byte* buffer, uint count, uint* written);
    void Seek(long offset, uint origin, ulong* newPosition);
}
