using System;
using System.IO;

/// <summary>
/// The members of the native library's own code that the other Module1 files call.
/// </summary>
internal partial class Module1
{
	/// <summary>
	/// DXVA is present. No DXVA device is on these machines, so nothing sets it.
	/// </summary>
	internal static bool ayf;

	/// <summary>
	/// Packed little-endian 24-bit samples into 4-byte slots at full 32-bit scale.
	/// </summary>
	internal static unsafe void Convert24BitSamples(int destination, byte* source, int count)
	{
		int* slot = (int*)destination;
		for (int index = 0; index < count; index++, source += 3)
		{
			slot[index] = source[0] << 8 | source[1] << 16 | source[2] << 24;
		}
	}

	/// <summary>
	/// 16-bit samples into 4-byte slots: s becomes s &lt;&lt; 16.
	/// </summary>
	internal static unsafe void Convert16BitSamples(int destination, void* source, int count, bool isFloat)
	{
		for (int index = 0; index < count; index++)
		{
			((int*)destination)[index] = ((short*)source)[index] << 16;
		}
	}

	/// <summary>
	/// Unsigned 8-bit samples into 4-byte slots: b becomes (b - 128) &lt;&lt; 24.
	/// </summary>
	internal static unsafe void Convert8BitSamples(int destination, void* source, int count, bool isFloat)
	{
		for (int index = 0; index < count; index++)
		{
			((int*)destination)[index] = (((byte*)source)[index] - 128) << 24;
		}
	}

	/// <summary>
	/// 32-bit samples into 4-byte slots, kept as they are; with the converter flag they are IEEE
	/// floats, scaled by 2^31 and clamped.
	/// </summary>
	internal static unsafe void Convert32BitSamples(int destination, void* source, int count, bool isFloat)
	{
		for (int index = 0; index < count; index++)
		{
			double value = ((float*)source)[index] * 2147483648.0;
			((int*)destination)[index] = !isFloat ? ((int*)source)[index] : (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, value));
		}
	}

	/// <summary>
	/// u(1) of the bit reader: buffer at 4, byte length at 8, bit position at 12, most
	/// significant bit first. Past the data it reads 0.
	/// </summary>
	internal static unsafe bool ReadBit(BitReader* h)
	{
		int position = *(int*)((byte*)h + 12);
		*(int*)((byte*)h + 12) = position + 1;
		if (position >= *(int*)((byte*)h + 8) << 3)
		{
			return false;
		}
		byte value = *(byte*)(*(int*)((byte*)h + 4) + (position >> 3));
		return ((value >> (7 - (position & 7))) & 1) != 0;
	}

	/// <summary>
	/// u(n) for n up to 32.
	/// </summary>
	internal static unsafe uint ReadBits(BitReader* h, int bits)
	{
		uint value = 0;
		for (int index = 0; index < bits; index++)
		{
			value = value << 1 | (ReadBit(h) ? 1u : 0u);
		}
		return value;
	}

	/// <summary>
	/// ue(v): unsigned Exp-Golomb.
	/// </summary>
	internal static unsafe uint ReadExpGolombCode(RbspReader* h)
	{
		int zeros = 0;
		while (zeros < 32 && !ReadBit((BitReader*)h))
		{
			zeros++;
		}
		return zeros == 32 ? uint.MaxValue : (1u << zeros) - 1 + ReadBits((BitReader*)h, zeros);
	}

	/// <summary>
	/// hrd_parameters() into the 412-byte block n, in bitstream order: cpb_cnt_minus1 at 0,
	/// bit_rate_scale 4, cpb_size_scale 8, 12-byte entries from 12 (at most 32), then the four
	/// delay and offset lengths at 396, 400, 404 and 408.
	/// </summary>
	internal static unsafe void ParseHrdParameters(H264Parser* h, qz* n, RbspReader* w)
	{
		int* hrd = (int*)n;
		uint count = ReadExpGolombCode(w);
		hrd[0] = (int)count;
		hrd[1] = (int)ReadBits((BitReader*)w, 4);
		hrd[2] = (int)ReadBits((BitReader*)w, 4);
		for (uint index = 0; index <= count && index < 32; index++)
		{
			int* entry = hrd + 3 + index * 3;
			entry[0] = (int)ReadExpGolombCode(w);
			entry[1] = (int)ReadExpGolombCode(w);
			entry[2] = ReadBit((BitReader*)w) ? 1 : 0;
		}
		for (int index = 99; index < 103; index++)
		{
			hrd[index] = (int)ReadBits((BitReader*)w, 5);
		}
	}

	/// <summary>
	/// front() of the vector of 48-byte lw records.
	/// </summary>
	internal static unsafe lw* Front(mj* h)
	{
		return (lw*)*(int*)((byte*)h + 12);
	}

	/// <summary>
	/// front() of the vector of 2660-byte mo records.
	/// </summary>
	internal static unsafe mo* Front(mn* h)
	{
		return (mo*)*(int*)((byte*)h + 12);
	}

	/// <summary>
	/// MMCO 1: the short-term picture with picture number picNum becomes unused. A field's
	/// picture number is twice its frame number wrap (plus one for the same parity); a wrap below
	/// 0 belongs to the previous frame-number cycle.
	/// </summary>
	internal static unsafe void ReleaseShortTermPicture(DecodedPictureBuffer* h, int picNum, int frameNum, int maxFrameNum, PictureStructure structure)
	{
		int frameNumWrap = (PictureStructure)3 == structure ? picNum : picNum >> 1;
		int number = frameNumWrap < 0 ? frameNumWrap + maxFrameNum : frameNumWrap;
		byte entry = FindPicture(h, (ushort)number);
		if (entry != 0x7f)
		{
			ReleasePicture(h, (DecodedPicture*)(entry * 0x20 + *(int*)h));
		}
	}

	/// <summary>
	/// Releases every picture slot and zeroes the slot and used counts.
	/// </summary>
	internal static unsafe void Clear(DecodedPictureBuffer* h)
	{
		ReleaseAllPictures(h);
		*(int*)((byte*)h + 4) = 0;
		*(int*)((byte*)h + 20) = 0;
	}

	/// <summary>
	/// The picture table's destructor: frees the ring's blocks and map and the entry array.
	/// </summary>
	internal static unsafe void Destroy(DecodedPictureBuffer* h)
	{
		ReferencePictureDeque* ring = (ReferencePictureDeque*)((byte*)h + 0x4c);
		Clear(ring);
		FreeMemory(*(int*)((byte*)ring + 16));
		*(int*)((byte*)ring + 16) = 0;
		FreeMemory(*(int*)h);
		*(int*)h = 0;
	}

	/// <summary>
	/// deque&lt;ReferencePicture&gt;::clear: one 16-byte element a block, map at 16, map size 20, offset 24,
	/// size 28; every block of the map is freed, those that pop_front left behind too, and the
	/// map is kept.
	/// </summary>
	internal static unsafe void Clear(ReferencePictureDeque* h)
	{
		int* map = (int*)*(int*)((byte*)h + 16);
		for (int block = 0; block < *(int*)((byte*)h + 20); block++)
		{
			FreeMemory(map[block]);
			map[block] = 0;
		}
		*(int*)((byte*)h + 24) = 0;
		*(int*)((byte*)h + 28) = 0;
	}

	/// <summary>
	/// The interlace tracker's constructor: zeroed, with w at 4, x at 8 and the NanoClock time y
	/// at 16.
	/// </summary>
	internal static unsafe InterlaceTracker* Construct(InterlaceTracker* h, int w, int x, long y)
	{
		*h = default(InterlaceTracker);
		*(int*)((byte*)h + 4) = w;
		*(int*)((byte*)h + 8) = x;
		*(long*)((byte*)h + 16) = y;
		return h;
	}

	private static readonly Guid formatVideoInfo2 = new Guid("f72a76a0-eb0a-11d0-ace4-0000c0cc16ba");

	/// <summary>
	/// INTERLACED when the format type n is FORMAT_VideoInfo2, the format that carries interlace
	/// flags.
	/// </summary>
	internal static unsafe iy GetInterlaceMode(Guid h, Guid n)
	{
		return n == formatVideoInfo2 ? iy.INTERLACED : 0;
	}

	/// <summary>
	/// True for a sequence header that codes fields (frame_mbs_only at 1648 clear).
	/// </summary>
	internal static unsafe bool CodesFields(InterlaceTracker* h, SequenceParameterSet* n)
	{
		return *((byte*)n + 1648) == 0;
	}

	/// <summary>
	/// The source kind: 1 when the first string names an existing file, 0 (no manual setup)
	/// otherwise.
	/// </summary>
	internal static unsafe lf GetSourceKind(cy* x, cy* y)
	{
		return File.Exists(new string(GetCString(x))) ? (lf)1 : 0;
	}

	internal static unsafe int CheckBuffer(int buffer)
	{
		int freed = FreeBlocks((HeapBlockList*)buffer);
		if (freed != 0)
		{
			// The freed blocks leave the list empty.
			*(int*)(buffer + 2000) = 0;
		}
		return freed;
	}

	internal static unsafe int ResetParser(PmtParser* parser)
	{
		*(int*)parser = 0;
		*(int*)((byte*)parser + 4) = 0;
		*(int*)((byte*)parser + 48) = 0;
		*(int*)((byte*)parser + 4052) = 0;
		return 1;
	}

	/// <summary>
	/// One PMT section (ISO/IEC 13818-1): keeps the program number at 0 and the version at 4,
	/// lists the section number at 52 and each new elementary PID at 2052; 0 when its lengths
	/// run past length.
	/// </summary>
	internal static unsafe int ParseSection(PmtParser* parser, byte* section, int length)
	{
		int end = 3 + ((section[1] & 15) << 8 | section[2]) - 4;
		int position = 12 + ((section[10] & 15) << 8 | section[11]);
		if (end + 4 > length || position > end)
		{
			return 0;
		}
		*(int*)parser = section[3] << 8 | section[4];
		*(int*)((byte*)parser + 4) = section[5] >> 1 & 31;
		if (IsSectionUnseen(parser, section[6]) != 0)
		{
			*(int*)((byte*)parser + 52 + *(int*)((byte*)parser + 48) * 4) = section[6];
			*(int*)((byte*)parser + 48) += 1;
		}
		for (; position + 5 <= end; position += 5 + ((section[position + 3] & 15) << 8 | section[position + 4]))
		{
			int pid = (section[position + 1] & 31) << 8 | section[position + 2];
			if (ContainsPid(parser, (uint)pid) == 0 && *(int*)((byte*)parser + 4052) < 500)
			{
				*(int*)((byte*)parser + 2052 + *(int*)((byte*)parser + 4052) * 4) = pid;
				*(int*)((byte*)parser + 4052) += 1;
			}
		}
		return position == end ? 1 : 0;
	}

	/// <summary>
	/// One PAT section: the (transport stream id, version) entry from 12 is replaced for a known
	/// id and appended for a new one; 0 for a section too short for its header or whose
	/// section_length runs past length.
	/// </summary>
	internal static unsafe int ParseSection(PatParser* parser, byte* section, int length)
	{
		if (length < 8 || 3 + ((section[1] & 15) << 8 | section[2]) > length)
		{
			return 0;
		}
		int id = section[3] << 8 | section[4];
		int* entry = (int*)((byte*)parser + 12);
		int index = 0;
		while (index < *(int*)((byte*)parser + 8) && entry[index * 2] != id)
		{
			index++;
		}
		if (index == *(int*)((byte*)parser + 8))
		{
			*(int*)((byte*)parser + 8) += 1;
		}
		entry[index * 2] = id;
		entry[index * 2 + 1] = section[5] >> 1 & 31;
		return 1;
	}

	/// <summary>
	/// Closes the sink's file handle at 76 and marks it closed (-1).
	/// </summary>
	internal static unsafe void CloseFile(FileSink* sink)
	{
		CloseHandle(*(int*)((byte*)sink + 76));
		*(int*)((byte*)sink + 76) = -1;
	}

	/// <summary>
	/// The clock starts again from zero: the state ahead of its reference count at 32 is cleared.
	/// </summary>
	internal static unsafe void ResetSinkClock(SinkClock* clock)
	{
		for (int index = 0; index < 32; index++)
		{
			*((byte*)clock + index) = 0;
		}
	}

	/// <summary>
	/// A node's value owns nothing, so destroying it releases nothing.
	/// </summary>
	internal static unsafe void DestroyNodeValue(NodeValue* value)
	{
	}
}
