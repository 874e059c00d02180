/*
 * Covers the ordering and lookup code for H.264 reference pictures. Each 16-byte entry packs the
 * frame number in the low 16 bits of its first int, a code in bits 16–23 and a kind in bits 24 and
 * up. The order structs hold the values the comparisons read, such as limit and step. The tests
 * also cover the decoded picture table, its ring of blocks and the interlace tracker, whose
 * creation depends on the global ayf flag.
 */
using System;
using Xunit;

[Collection("ayf")]
public unsafe class FrameOrderTests
{
	/// <summary>
	/// Entries are 16 bytes each, and the test relies on them arriving zeroed.
	/// </summary>
	static ReferencePicture* Entries(int count) => (ReferencePicture*)Module1.AllocateMemory((uint)count * 16);

	static ReferencePicture* Entry(int frame, int kind, int code = 0)
	{
		ReferencePicture* e = Entries(1);
		*(int*)e = frame | code << 16 | kind << 24;
		return e;
	}

	static void Set(ReferencePicture* a, int[] at, params int[] frames)
	{
		// Set and Frames touch only the low 16-bit frame number of each chosen entry.
		for (int i = 0; i < at.Length; i++) *(ushort*)(a + at[i]) = (ushort)frames[i];
	}

	static int[] Frames(ReferencePicture* a, int[] at) => Array.ConvertAll(at, i => (int)*(ushort*)(a + i));

	static FrameNumWrapOrder Wrap(long limitAndStep)
	{
		FrameNumWrapOrder order = default;
		*(long*)&order = limitAndStep;
		return order;
	}

	[Fact]
	public void MedianOfThreeAndOfNineLeaveThePivotInTheMiddle()
	{
		FrameNumWrapOrder order = Wrap(1000);
		ReferencePicture* three = Entries(3);
		int[] all = { 0, 1, 2 };
		Set(three, all, 1, 3, 2);
		// The comparison puts larger frame numbers first, so 1, 3, 2 becomes 3, 2, 1.
		Module1.Median(three, three + 1, three + 2, order);
		Assert.Equal(new[] { 3, 2, 1 }, Frames(three, all));

		ReferencePicture* range = Entries(42);
		int[] at = { 0, 5, 10, 15, 20, 25, 31, 36, 41 };
		Set(range, at, 5, 1, 9, 2, 8, 4, 7, 3, 6);
		// A 42-entry range takes the median of nine sampled entries, and the pivot ends up at
		// index 20 with 5, the median of 1 to 9.
		Module1.Median(range, range + 20, range + 41, order);
		Assert.Equal(new[] { 9, 6, 1, 8, 5, 2, 7, 4, 3 }, Frames(range, at));
	}

	[Fact]
	public void WrappedFrameNumbersSortAfter()
	{
		FrameNumWrapOrder order = Wrap(10 | 16L << 32);
		ReferencePicture* wrapped = Entry(14, 1), plain = Entry(3, 1);
		// With limit 10 and step 16, frame 14 is above the limit and counts as 14 − 16 = −2. The
		// plain 3 therefore sorts before it.
		Assert.True(Module1.Compare(&order, plain, wrapped));
		Assert.False(Module1.Compare(&order, wrapped, plain));
		Assert.Equal(-2, Module1.GetPicNum(wrapped, 10, 16, (PictureStructure)3));
		// Structure 1 gives the field value −3 = 2 × −2 + 1.
		Assert.Equal(-3, Module1.GetPicNum(wrapped, 10, 16, (PictureStructure)1));
	}

	[Fact]
	public void FieldBitCountsInModesOneAndTwoButNotThree()
	{
		ReferencePicture* top = Entry(4, 1, 6), bottom = Entry(4, 2, 6);
		PicNumOrder order = default;
		*(int*)&order = 100;
		for (int mode = 1; mode <= 3; mode++)
		{
			*((int*)&order + 2) = mode;
			// The field parity bit only breaks the tie between the two fields of frame 4. Mode 1
			// puts kind 1 first, mode 2 puts kind 2 first, and mode 3 puts neither first.
			Assert.Equal(mode == 1, Module1.Compare(&order, top, bottom));
			Assert.Equal(mode == 2, Module1.Compare(&order, bottom, top));
		}
		LongTermPicNumOrder byCode = default;
		*(int*)&byCode = 2;
		Assert.True(Module1.Compare(&byCode, top, bottom));
		*(int*)&byCode = 3;
		Assert.False(Module1.Compare(&byCode, top, bottom));
		// For the bottom field with code 6, structure 2 gives 13 = 2 × 6 + 1 and structure 3 gives
		// the code itself.
		Assert.Equal(13, Module1.GetLongTermPicNum(bottom, (PictureStructure)2));
		Assert.Equal(6, Module1.GetLongTermPicNum(bottom, (PictureStructure)3));
	}

	[Fact]
	public void KindPicksTheValueAndAnUnknownKindAsserts()
	{
		int* e = (int*)Entries(1);
		e[2] = 7;
		e[3] = 5;
		var values = new int[4];
		var error = Console.Error;
		var log = new System.IO.StringWriter();
		// At least one kind writes an assertion message to standard error instead of throwing. The
		// stream is captured here and restored in finally.
		Console.SetError(log);
		try
		{
			for (int kind = 0; kind < 4; kind++)
			{
				e[0] = kind << 24;
				values[kind] = Module1.GetPicOrderCnt((ReferencePicture*)e);
			}
		}
		finally { Console.SetError(error); }
		// Kind 0 gives 0, kind 1 reads e[2], and kinds 2 and 3 give 5 with e[2] = 7 and e[3] = 5.
		Assert.Equal(new[] { 0, 7, 5, 5 }, values);
		Assert.Contains("assertion failed", log.ToString());
	}

	[Fact]
	public void SlotLookupStopsAtTheFirstEmptySlot()
	{
		byte* table = (byte*)Module1.AllocateMemory(0x70);
		byte* entries = (byte*)Module1.AllocateMemory(3 * 32);
		*(int*)table = (int)entries;
		*(int*)(table + 4) = 3;
		for (int i = 0; i < 3; i++)
		{
			*(short*)(entries + i * 32 + 4) = 0x101;
			*(short*)(entries + i * 32 + 12) = (short)(20 + i);
		}
		// Entries hold frame numbers 20, 21 and 22. Slot byte 0x81 leads to entry 1 (0x81 & 0x7f),
		// and 0xff ends the walk. Frame 22 behind it is therefore not found, and 0x7f comes back.
		table[0x18] = 0x81;
		table[0x19] = 0xff;
		table[0x1a] = 2;
		Assert.Equal(1, Module1.FindPicture((DecodedPictureBuffer*)table, (ushort)21));
		Assert.Equal(0x7f, Module1.FindPicture((DecodedPictureBuffer*)table, (ushort)22));
	}

	[Fact]
	public void HalfReleasedFieldIsReleasedOnTheSecondCall()
	{
		byte* table = (byte*)Module1.AllocateMemory(0x70);
		byte* entry = (byte*)Module1.AllocateMemory(32);
		*(int*)(table + 20) = 1;
		entry[4] = entry[5] = 1;
		*(ushort*)(entry + 12) = 9;
		Func<int[]> release = () =>
		{
			Module1.ReleasePicture((DecodedPictureBuffer*)table, (DecodedPicture*)entry);
			return new[] { entry[4], entry[5], *(ushort*)(entry + 12), *(int*)(table + 20) };
		};
		// The first release clears only byte 5 and keeps frame 9 and the table count. The second
		// clears the rest and brings the count at 20 to 0.
		Assert.Equal(new[] { 1, 0, 9, 1 }, release());
		Assert.Equal(new[] { 0, 0, 0, 0 }, release());
	}

	[Fact]
	public void RingAdvancesWrapsAndResetsWhenEmpty()
	{
		int* r = (int*)Module1.AllocateMemory(32);
		// r[5] is the wrap length, r[6] the front offset and r[7] the size. Popping from offset 3
		// wraps to 0 with size 2, then gives 1 with size 1, then resets the offset to 0 once the
		// size hits 0. A pop on the empty ring stays at 0 and 0.
		r[5] = 4;
		r[6] = r[7] = 3;
		var seen = new int[8];
		for (int i = 0; i < 4; i++)
		{
			Module1.PopFront((ReferencePictureDeque*)r);
			seen[2 * i] = r[6];
			seen[2 * i + 1] = (int)Module1.GetSize((ReferencePictureDeque*)r);
		}
		Assert.Equal(new[] { 0, 2, 1, 1, 0, 0, 0, 0 }, seen);
	}

	// Destroying the table frees the block that pop_front left behind as well as the held one.
	[Fact]
	public void TableDestructorFreesEveryRingBlock()
	{
		byte* table = (byte*)Module1.AllocateMemory(0x70);
		int* ring = (int*)(table + 0x4c);
		int* map = (int*)Module1.AllocateMemory(16);
		int[] blocks = { (int)Module1.AllocateMemory(16), (int)Module1.AllocateMemory(16) };
		map[0] = blocks[0];
		map[1] = blocks[1];
		ring[4] = (int)map;
		// Offset 0 with size 2 over a map of two blocks means the pop leaves the first block
		// behind while the second is still in use.
		ring[5] = 4;
		ring[7] = 2;
		Module1.PopFront((ReferencePictureDeque*)ring);
		Module1.Destroy((DecodedPictureBuffer*)table);
		foreach (int block in blocks)
			Assert.Equal(0, Module1.FreeHeapBlock(Module1.GetProcessHeapHandle(), 0, block));
	}

	[Fact]
	public void TrackerIsMadeForInterlacedDxvaAndTakesItsFieldMode()
	{
		Guid major = default, format = default;
		*(Guid*)&format = new Guid("f72a76a0-eb0a-11d0-ace4-0000c0cc16ba");
		// Without ayf no tracker is made even for the matching format. With it set, only that
		// format gets one.
		Assert.True(Module1.CreateInterlaceTracker(major, format, 1, 2, 3L) == null);
		InterlaceTrackerBase* other, made;
		Module1.ayf = true;
		try
		{
			other = Module1.CreateInterlaceTracker(major, major, 1, 2, 3L);
			made = Module1.CreateInterlaceTracker(major, format, 1, 2, 3L);
		}
		finally { Module1.ayf = false; }
		Assert.True(other == null && made != null);
		byte* t = (byte*)made;
		Module1.SetFieldMode((InterlaceTracker*)t, FieldMode.TwoField);
		// TwoField writes 2 at 0x58 and Alternately writes 4, both setting the byte at 0x54. None
		// keeps 4 but clears 0x54 and the int at 24.
		Assert.Equal(new[] { 2, 1 }, new[] { *(int*)(t + 0x58), t[0x54] });
		Module1.SetFieldMode((InterlaceTracker*)t, FieldMode.Alternately);
		Assert.Equal(new[] { 4, 1 }, new[] { *(int*)(t + 0x58), t[0x54] });
		Module1.SetFieldMode((InterlaceTracker*)t, FieldMode.None);
		Assert.Equal(new[] { 4, 0, 0 }, new[] { *(int*)(t + 0x58), t[0x54], *(int*)(t + 24) });
	}
}
