/*
 * Carries a COM interface as bytes. Produce wraps a managed object as a COM pointer, has ole32
 * marshal it into a fresh memory stream, rewinds and reads the bytes out. Consume writes the bytes
 * into a fresh stream, rewinds, unmarshals a pointer and wraps it as a managed object. WithStream
 * gives each call its own stream and releases it afterwards, so the ComWrappers instance is the
 * only state the calls share.
 */
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace QuareFen.Docking.Shared.ComInterop;

/// <summary>
/// Turns a COM interface into a packet of bytes (Produce) and back (Consume) through ole32's
/// marshaling and a memory stream.
/// </summary>
internal static unsafe partial class MarshaledInterface
{
    private const uint MshctxLocal = 0;
    /// <summary>
    /// Normal marshaling: a packet is meant to be unmarshaled once.
    /// </summary>
    private const uint MshlflagsNormal = 0;
    private const uint StreamSeekSet = 0;
    private const uint StreamSeekCur = 1;
    private static readonly StrategyBasedComWrappers ComWrappers = new();

    public static T Consume<T>(Guid iid, byte[] packet)
    {
        nint pointer = WithStream((streamPointer, stream) =>
        {
            fixed (byte* bytes = packet)
            {
                uint written;
                stream.Write(bytes, (uint)packet.Length, &written);
            }

            // Write left the position at the end; without rewinding, CoUnmarshalInterface would
            // read past the data.
            stream.Seek(0, StreamSeekSet, null);
            Marshal.ThrowExceptionForHR(CoUnmarshalInterface(streamPointer, in iid, out nint unmarshaled));
            return unmarshaled;
        });
        try
        {
            return (T)ComWrappers.GetOrCreateObjectForComInstance(pointer, CreateObjectFlags.UniqueInstance);
        }
        finally
        {
            // The wrapper holds its own reference, so the one CoUnmarshalInterface returned is
            // dropped here, even when the cast to T throws.
            Marshal.Release(pointer);
        }
    }

    public static byte[] Produce(object instance, Guid iid)
    {
        nint unknown = ComWrappers.GetOrCreateComInterfaceForObject(instance, CreateComInterfaceFlags.None);
        try
        {
            return WithStream((streamPointer, stream) =>
            {
                Marshal.ThrowExceptionForHR(CoMarshalInterface(streamPointer, in iid, unknown, MshctxLocal, nint.Zero, MshlflagsNormal));
                ulong size;
                // Seeking 0 from the current position reports where writing stopped, which is the
                // packet's size: 68 bytes written gives a size of 68.
                stream.Seek(0, StreamSeekCur, &size);
                stream.Seek(0, StreamSeekSet, null);
                var packet = new byte[size];
                fixed (byte* bytes = packet)
                {
                    uint read;
                    stream.Read(bytes, (uint)size, &read);
                }

                return packet;
            });
        }
        finally
        {
            Marshal.Release(unknown);
        }
    }

    private static TResult WithStream<TResult>(Func<nint, IStream, TResult> use)
    {
        // deleteOnRelease 1 makes the stream free its memory when its last reference goes.
        Marshal.ThrowExceptionForHR(CreateStreamOnHGlobal(nint.Zero, 1, out nint streamPointer));
        try
        {
            var stream = (IStream)ComWrappers.GetOrCreateObjectForComInstance(streamPointer, CreateObjectFlags.UniqueInstance);
            try
            {
                return use(streamPointer, stream);
            }
            finally
            {
                ((ComObject)(object)stream).FinalRelease();
            }
        }
        finally
        {
            Marshal.Release(streamPointer);
        }
    }

    [LibraryImport("ole32")]
    private static partial int CreateStreamOnHGlobal(nint global, int deleteOnRelease, out nint stream);

    [LibraryImport("ole32")]
    private static partial int CoMarshalInterface(nint stream, in Guid iid, nint unknown, uint destinationContext, nint destinationContextData, uint flags);

    [LibraryImport("ole32")]
    private static partial int CoUnmarshalInterface(nint stream, in Guid iid, out nint pointer);
}
