/*
 * Stand-in for Windows COM's ole32 on machines that have none: the four calls that
 * QuareFen.Docking.Shared.ComInterop makes. Not COM: a marshaled interface is the IID and the
 * object's pointer in a memory stream, so it works in-process only (host and guest share one
 * process). The build compiles it into libole32.so beside the program on every OS but Windows.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef struct { uint8_t bytes[16]; } GUID;

#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)
#define STG_E_INVALIDFUNCTION ((HRESULT)0x80030001)
#define STG_E_READFAULT ((HRESULT)0x8003001E)
#define REGDB_E_IIDNOTREG ((HRESULT)0x80040155)

static const GUID IID_IUnknown = {{0, 0, 0, 0, 0, 0, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46}};
static const GUID IID_IStream = {{0x0c, 0, 0, 0, 0, 0, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46}};

/* Any COM object, called through IUnknown's slots and, for a stream, IStream's next ones. */
typedef struct Object { const struct Vtbl *vtbl; } Object;
typedef struct Vtbl {
    HRESULT (*QueryInterface)(Object *self, const GUID *iid, void **object);
    uint32_t (*AddRef)(Object *self);
    uint32_t (*Release)(Object *self);
    HRESULT (*Read)(Object *self, void *buffer, uint32_t count, uint32_t *read);
    HRESULT (*Write)(Object *self, const void *buffer, uint32_t count, uint32_t *written);
    HRESULT (*Seek)(Object *self, int64_t offset, uint32_t origin, uint64_t *position);
} Vtbl;

/* The growable memory stream that CreateStreamOnHGlobal returns. */
typedef struct {
    Object base;
    uint32_t references;
    uint8_t *data;
    size_t size, capacity, position;
} Stream;

static HRESULT stream_query_interface(Object *self, const GUID *iid, void **object)
{
    *object = NULL;
    if (memcmp(iid, &IID_IUnknown, sizeof(GUID)) && memcmp(iid, &IID_IStream, sizeof(GUID)))
        return E_NOINTERFACE;
    self->vtbl->AddRef(self);
    *object = self;
    return 0;
}

static uint32_t stream_add_ref(Object *self)
{
    return __atomic_add_fetch(&((Stream *)self)->references, 1, __ATOMIC_SEQ_CST);
}

static uint32_t stream_release(Object *self)
{
    Stream *stream = (Stream *)self;
    uint32_t references = __atomic_sub_fetch(&stream->references, 1, __ATOMIC_SEQ_CST);
    if (references == 0) {
        free(stream->data);
        free(stream);
    }
    return references;
}

static HRESULT stream_read(Object *self, void *buffer, uint32_t count, uint32_t *read)
{
    Stream *stream = (Stream *)self;
    size_t available = stream->position < stream->size ? stream->size - stream->position : 0;
    size_t n = count < available ? count : available;
    memcpy(buffer, stream->data + stream->position, n);
    stream->position += n;
    if (read)
        *read = (uint32_t)n;
    return 0;
}

static HRESULT stream_write(Object *self, const void *buffer, uint32_t count, uint32_t *written)
{
    Stream *stream = (Stream *)self;
    size_t end = stream->position + count;
    if (end > stream->capacity) {
        uint8_t *data = realloc(stream->data, end * 2);
        if (!data)
            return E_OUTOFMEMORY;
        memset(data + stream->size, 0, end * 2 - stream->size);
        stream->data = data;
        stream->capacity = end * 2;
    }
    memcpy(stream->data + stream->position, buffer, count);
    stream->position = end;
    if (end > stream->size)
        stream->size = end;
    if (written)
        *written = count;
    return 0;
}

/* origin: 0 from the start, 1 from the current position, 2 from the end. */
static HRESULT stream_seek(Object *self, int64_t offset, uint32_t origin, uint64_t *position)
{
    Stream *stream = (Stream *)self;
    int64_t base = origin == 0 ? 0 : origin == 1 ? (int64_t)stream->position : (int64_t)stream->size;
    if (origin > 2 || base + offset < 0)
        return STG_E_INVALIDFUNCTION;
    stream->position = (size_t)(base + offset);
    if (position)
        *position = stream->position;
    return 0;
}

static const Vtbl stream_vtbl = {
    stream_query_interface, stream_add_ref, stream_release, stream_read, stream_write, stream_seek,
};

/* The stream always owns its memory: no HGLOBAL is taken, and the last Release frees it. */
HRESULT CreateStreamOnHGlobal(void *global, int32_t delete_on_release, Object **result)
{
    (void)global;
    (void)delete_on_release;
    Stream *stream = calloc(1, sizeof(Stream));
    if (!stream)
        return E_OUTOFMEMORY;
    stream->base.vtbl = &stream_vtbl;
    stream->references = 1;
    *result = &stream->base;
    return 0;
}

/* The IIDs named to CoRegisterPSClsid; only these unmarshal. The proxy-stub class is not kept. */
static GUID registered[64];
static size_t registered_count;

static int is_registered(const GUID *iid)
{
    for (size_t i = 0; i < registered_count; i++)
        if (!memcmp(&registered[i], iid, sizeof(GUID)))
            return 1;
    return 0;
}

HRESULT CoRegisterPSClsid(const GUID *iid, const GUID *clsid)
{
    (void)clsid;
    if (is_registered(iid))
        return 0;
    if (registered_count == sizeof(registered) / sizeof(registered[0]))
        return E_OUTOFMEMORY;
    registered[registered_count++] = *iid;
    return 0;
}

/* Writes the IID and the object's pointer for it; the packet holds that pointer's reference. */
HRESULT CoMarshalInterface(Object *stream, const GUID *iid, Object *object, uint32_t context, void *context_data, uint32_t flags)
{
    (void)context;
    (void)context_data;
    (void)flags;
    void *pointer;
    HRESULT result = object->vtbl->QueryInterface(object, iid, &pointer);
    if (result >= 0)
        result = stream->vtbl->Write(stream, iid, sizeof(GUID), NULL);
    if (result >= 0)
        result = stream->vtbl->Write(stream, &pointer, sizeof(pointer), NULL);
    return result;
}

/* Reads back what CoMarshalInterface wrote, hands out the asked interface and drops the packet's reference. */
HRESULT CoUnmarshalInterface(Object *stream, const GUID *iid, void **object)
{
    *object = NULL;
    if (!is_registered(iid))
        return REGDB_E_IIDNOTREG;
    GUID marshaled_iid;
    Object *pointer;
    uint32_t read_iid = 0, read_pointer = 0;
    stream->vtbl->Read(stream, &marshaled_iid, sizeof(GUID), &read_iid);
    stream->vtbl->Read(stream, &pointer, sizeof(pointer), &read_pointer);
    if (read_iid != sizeof(GUID) || read_pointer != sizeof(pointer))
        return STG_E_READFAULT;
    HRESULT result = pointer->vtbl->QueryInterface(pointer, iid, object);
    pointer->vtbl->Release(pointer);
    return result;
}
