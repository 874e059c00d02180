// The native structs of the mixed-mode library, seen from C# only through pointers or as
// by-value tags. A struct read by offset needs no fields; where the code passes it by value or
// takes its size, StructLayout gives the native size.
using System.Runtime.InteropServices;

internal struct AllocatorHolder { }
internal struct AllocatorParams { }
internal struct AudioCapture { }
internal struct AudioRenderer { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct AutoLock { }
internal struct BaseFrameAllocator { internal struct abn { } }
/// <summary>
/// ReadBit reads the data address as a 32-bit int at 4, the byte length at 8 and the bit position
/// at 12. The position grows on every read, even past the end, where reads give 0, so a ue(v) code
/// in exhausted data counts 32 zero bits and returns uint.MaxValue.
/// </summary>
internal struct BitReader { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct Bstr { internal struct Data { } }
internal struct BufferFlags { }
internal struct ByteAllocator { }
internal struct ByteArrayHandle { }
internal struct ByteVector { }
internal struct ByteVectorIterator { }
internal struct CallbackHandle { }
internal struct CreateFilterResult { }
/// <summary>
/// Size 24 is the Win32 CRITICAL_SECTION size in a 32-bit process.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct CriticalSection { }
internal struct CritSec { }
internal struct CropRectangle { }
internal struct DataBuffer { }
/// <summary>
/// One 32-byte entry of the picture table: entry n lies at the table's array address plus n * 0x20,
/// so entry 3 starts 96 bytes in; FindPicture's 0x7f means no entry was found.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 32)] internal struct DecodedPicture { }
/// <summary>
/// Holds the entry array address at 0, the slot count at 4, the used count at 20 and a reference
/// ring at 0x4c. Destroy clears the ring and frees its map before freeing the entry array, and
/// zeroes each freed address.
/// </summary>
internal struct DecodedPictureBuffer { }
[StructLayout(LayoutKind.Sequential, Size = 36)] internal struct DecRefPicMarking { internal struct Mmco { } }
internal struct DecRefPicMarkingVector { }
internal struct DecRefPicMarkingVectorIterator { }
internal struct EncoderDevice { }
internal struct EncoderSession { }
internal struct EncoderSessionBase { }
internal struct FieldPattern { }
internal struct FileSink { }
internal struct FilterBase { }
[StructLayout(LayoutKind.Sequential, Size = 92)] internal struct FrameAllocRequest { }
internal struct FrameClock { }
[StructLayout(LayoutKind.Sequential, Size = 68)] internal struct FrameInfo { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct FrameNumWrapOrder { }
internal struct H264EncoderSettings { }
internal struct H264Parser { internal struct lu { } internal struct lv { } }
internal struct HandleSlot { }
internal struct HeapBlockList { }
internal struct HGlobalHolder { }
internal struct InputPin { }
internal struct IntAllocator { }
/// <summary>
/// Construct zeroes all 296 bytes before it sets 4, 8 and the 8-byte time at 16. The picture table
/// at 0x5c keeps its pending flag at 0x6c, so SubmitPictureSample writes tracker byte 0xc8 (200),
/// inside this size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 296)] internal struct InterlaceTracker { }
internal struct InterlaceTrackerBase { }
internal struct IntVector { }
internal struct LongTermFrameIdxOrder { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct LongTermPicNumOrder { }
internal struct MediaType { }
internal struct MediaTypeInfo { }
internal struct MmcoAllocator { }
internal struct MmcoVector { }
internal struct MmcoVectorIterator { }
internal struct Mpeg2EncoderSettings { }
[StructLayout(LayoutKind.Sequential, Size = 112)] internal struct MuxFileWriter { }
[StructLayout(LayoutKind.Sequential, Size = 168)] internal struct MuxMemoryWriter { }
internal struct NodeAllocator { }
internal struct NodeTree { internal struct Iterator { } }
internal struct NodeValue { }
internal struct ObjectHandle { }
internal struct OutputPin { internal struct Allocator { } }
internal struct OutputStream { }
internal struct Packet { }
internal struct PacketAllocator { }
internal struct PacketBuffer { }
internal struct PacketMap { internal struct Node { } }
/// <summary>
/// Keeps its entry count at 8 and 8-byte (id, version) pairs from 12. The version is bits 1 to 5 of
/// section byte 5, so byte 0xC3 gives (0xC3 &gt;&gt; 1) &amp; 31 = 1.
/// </summary>
internal struct PatParser { }
[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct PicNumOrder { }
internal struct PicOrderCntOrder { }
internal struct PicOrderCntState { internal struct PictureFlags { } }
internal struct PinBase { }
internal struct PinConnection { }
internal struct PinEventArgs { }
internal struct PinState { }
/// <summary>
/// PID count at 4052, PIDs from 2052, section count at 48, section numbers from 52. 500 PIDs of 4
/// bytes end at 2052 + 2000 = 4052, which is why ParseSection stops adding PIDs at 500. ResetParser
/// zeroes the counts, number and version but not the lists; with their counts at 0 the old values
/// are not read.
/// </summary>
internal struct PmtParser { }
internal struct ProgramFilter { }
internal struct ProgramTable { }
internal struct PropertySet { }
internal struct RandomAccessTag { }
internal struct RangeCheckedIteratorTag { }
/// <summary>
/// ReadExpGolombCode and ParseHrdParameters cast this reader to BitReader*, so its first 16 bytes
/// must keep BitReader's layout.
/// </summary>
internal struct RbspReader { }
/// <summary>
/// Size 16 is one deque element, and the ring stores one element per block.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct ReferencePicture { }
internal struct ReferencePictureAllocator { }
/// <summary>
/// Clear frees and zeroes every slot of the block map but keeps the map itself; the picture table's
/// Destroy frees the map afterwards.
/// </summary>
internal struct ReferencePictureDeque { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ReferencePictureDequeIterator { }
internal struct ReferencePictureVector { }
internal struct RendererBase { }
internal struct RenderFilter { }
internal struct SampleQueue { }
internal struct SampleQueueBase { }
internal struct ScheduleHelperRoot { }
/// <summary>
/// CodesFields reads only byte 1648 of this 2600-byte header: 0 there means frame_mbs_only is
/// clear, so pictures may be fields.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 2600)] internal struct SequenceParameterSet { }
internal struct ShortAllocator { }
internal struct ShortBuffer { }
internal struct ShortVector { }
internal struct ShortVectorIterator { }
/// <summary>
/// ResetSinkClock zeroes bytes 0 to 31 only, so the reference count at 32 is left as it was.
/// </summary>
internal struct SinkClock { }
internal struct StreamCore { }
internal struct StreamFactory { }
internal struct StreamInfo { }
internal struct StreamInterface { }
internal struct StreamSink { }
internal struct StreamSinkBase { }
internal struct StreamTable { }
[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct SysMemBufferAllocator { }
internal struct SysMemFrameAllocator { }
internal struct TextureSetRoot { }
internal struct TimeBase { }
internal struct TimeStampState { internal struct Options { } }
internal struct TransportFilter { }
internal struct TransportFilterBase { }
internal struct UnknownBase { }
internal struct UnknownInterface { }
internal struct VideoCapture { }
internal struct VideoRenderer { }
internal struct WideBuffer { }
[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct aa { }
internal struct aae { }
internal struct aaf { }
internal struct aag { }
internal struct aah { }
internal struct aam { }
internal struct aan { }
internal struct aas { }
internal struct aat { }
internal struct aaw { }
internal struct aax { }
internal struct aba { }
internal struct abb { internal struct abc { } }
internal struct abd { internal struct abe { } }
internal struct abf { }
internal struct abg { }
internal struct abz { }
internal struct acc { }
internal struct acd { }
internal struct az { }
internal struct dc { }
[StructLayout(LayoutKind.Sequential, Size = 72)] internal struct dj { }
internal struct dp { }
internal struct dt { }
internal struct du { }
internal struct dx { }
internal struct ej { }
internal struct el { }
internal struct em { }
internal struct en { }
internal struct ez { }
internal struct fa { }
internal struct fb { }
internal struct fc { }
internal struct fg { }
internal struct fh { }
internal struct fj { }
internal struct fl { }
internal struct fn { }
internal struct fo { }
internal struct fp { }
internal struct fq { }
internal struct fr { }
internal struct hj { }
internal struct ho { }
[StructLayout(LayoutKind.Sequential, Size = 112)] internal struct hw { }
[StructLayout(LayoutKind.Sequential, Size = 88)] internal struct hx { }
internal struct ic { }
internal struct il { }
internal struct io { }
internal struct jc { }
internal struct jl { }
internal struct ju { }
internal struct jv { }
internal struct km { }
internal struct ku { }
internal struct kv { }
internal struct lc { }
[StructLayout(LayoutKind.Sequential, Size = 48)] internal struct lw { }
[StructLayout(LayoutKind.Sequential, Size = 712)] internal struct lx { }
[StructLayout(LayoutKind.Sequential, Size = 10)] internal struct lz { }
internal struct md { }
internal struct me { }
internal struct mi { }
internal struct mj { }
internal struct mk { }
internal struct ml { }
[StructLayout(LayoutKind.Sequential, Size = 864)] internal struct mm { }
internal struct mn { }
[StructLayout(LayoutKind.Sequential, Size = 2660)] internal struct mo { }
internal struct ms { }
internal struct mv { }
internal struct mw { }
internal struct mz { }
internal struct na { }
internal struct nd { }
internal struct ne { }
internal struct nh { }
internal struct ni { }
internal struct nl { }
internal struct nm { }
internal struct np { }
internal struct nq { }
internal struct nr { }
internal struct nu { }
internal struct oa { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct pa { }
[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct pg { }
internal struct pq { }
internal struct pu { }
internal struct pv { }
internal struct px { }
internal struct py { }
internal struct pz { }
internal struct qv { }
internal struct qx { }
/// <summary>
/// 12 header bytes plus 32 entries of 12 bytes end at 396, and the four 4-byte lengths fill 396 to
/// 412. The 32-entry cap in ParseHrdParameters keeps writes inside this size, and H.264 limits
/// cpb_cnt_minus1 to 31, which is exactly 32 entries.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 412)] internal struct qz { }
internal struct sg { }
internal struct si { }
internal struct sk { }
internal struct st { }
internal struct tg { }
internal struct ti { }
internal struct tl { }
internal struct tm { }
internal struct uc { internal struct ud { } }
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct uz { }
internal struct yn { internal struct yo { } }
internal struct zj { }
internal struct zo { }
internal struct zp { internal struct zq { } }
internal struct zr { }

[StructLayout(LayoutKind.Sequential, Size = 8)] public struct ad { }
[StructLayout(LayoutKind.Sequential, Size = 8)] public struct cy { }

internal enum FieldMode { None, TwoField, Alternately }
internal enum InterlaceMode { }
/// <summary>
/// ReleaseShortTermPicture treats 3 as a frame, whose picNum is its frame number wrap. For any
/// other value it takes picNum &gt;&gt; 1: a picNum of -2 gives -1, which with maxFrameNum 16 maps
/// to frame number 15.
/// </summary>
internal enum PictureStructure { }
internal enum PinEvent { }
internal enum PropertyQuery { }
internal enum cx { }
internal enum iy { INTERLACED = 1 }
internal enum lf { }
internal enum sc { }
