/*
 * Exercises the H.264 stream parser: splitting a buffer into NAL units by start codes or length
 * prefixes, reading VUI and HRD fields bit by bit, and deriving DPB size, crop and picture order
 * count. The parser is one large zeroed block whose fields are set and read by offset, and Sps
 * fills the minimal header fields that the size and crop calculations read.
 */
using System;
using Xunit;

public unsafe class H264ParsingTests
{
	/// <summary>
	/// U writes v in n binary digits. Ue writes the Exp-Golomb code of v: v + 1 in binary, preceded
	/// by one zero fewer than its digit count, so Ue(1) is "010".
	/// </summary>
	static string U(long v, int n) => Convert.ToString(v, 2).PadLeft(n, '0');
	static string Ue(long v) => new string('0', U(v + 1, 1).Length - 1) + U(v + 1, 1);

	static byte* Bytes(params byte[] b)
	{
		// Four bytes of slack past the data give the parser room to look ahead.
		byte* p = (byte*)Module1.AllocateMemory((uint)b.Length + 4);
		for (int i = 0; i < b.Length; i++) p[i] = b[i];
		return p;
	}

	static byte* Parser(byte[] data, int prefix)
	{
		byte* h = (byte*)Module1.AllocateMemory(266780);
		byte* buf = Bytes(data);
		*(int*)(h + 266736) = (int)buf;
		*(int*)(h + 266740) = (int)buf + data.Length;
		*(int*)(h + 266744) = data.Length;
		h[266764] = (byte)(prefix > 0 ? 1 : 0);
		*(int*)(h + 266768) = prefix;
		return h;
	}

	static int[] Units(byte* h)
	{
		var lengths = new System.Collections.Generic.List<int>();
		while (Module1.NextNalUnit((H264Parser*)h)) lengths.Add(*(int*)(h + 266752));
		return lengths.ToArray();
	}

	static byte* Sps(byte* h)
	{
		h[0] = 1;
		*(int*)(h + 12) = 40;
		*(int*)(h + 20) = 1;
		*(int*)(h + 1640) = 119;
		*(int*)(h + 1644) = 67;
		h[1648] = 1;
		return h;
	}

	[Fact]
	public void UnitsAreWalkedAndVuiWithHrdIsRead()
	{
		// The two zeros before the four-byte start code are counted in the previous unit, so the
		// lengths are 2, 4 (41 BB CC 00) and 2. With 4-byte prefixes, the lengths 2 and 3 come
		// from the prefixes.
		Assert.Equal(new[] { 2, 4, 2 }, Units(Parser(new byte[] { 0, 0, 1, 0x65, 0xAA, 0, 0, 1, 0x41, 0xBB, 0xCC, 0, 0, 0, 1, 6, 0xDD }, 0)));
		Assert.Equal(new[] { 2, 3 }, Units(Parser(new byte[] { 0, 0, 0, 2, 0x65, 0xAA, 0, 0, 0, 3, 0x41, 0xBB, 0xCC }, 4)));

		// The bits follow the VUI syntax order: aspect ratio 255 with 4:3, no overscan, video
		// signal or chroma info, and timing 1001 / 60000 fixed. Then come NAL HRD with two CPB
		// entries and four 5-bit lengths, no VCL HRD, the remaining flags, and the bitstream
		// restriction values.
		string bits = "1" + U(255, 8) + U(4, 16) + U(3, 16) + "0" + "0" + "0"
			+ "1" + U(1001, 32) + U(60000, 32) + "1"
			+ "1" + Ue(1) + U(4, 4) + U(6, 4) + Ue(9) + Ue(300) + "1" + Ue(0) + Ue(0) + "0" + U(23, 5) + U(22, 5) + U(21, 5) + U(24, 5)
			+ "0" + "1" + "0" + "1" + "1" + Ue(2) + Ue(1) + Ue(16) + Ue(15) + Ue(0) + Ue(4);
		byte* buf = (byte*)Module1.AllocateMemory((uint)bits.Length / 8 + 1);
		for (int i = 0; i < bits.Length; i++) if (bits[i] == '1') buf[i >> 3] |= (byte)(0x80 >> (i & 7));
		byte* r = (byte*)Module1.AllocateMemory(16);
		*(int*)(r + 4) = (int)buf;
		*(int*)(r + 8) = bits.Length / 8 + 1;
		byte* h = (byte*)Module1.AllocateMemory(266780);
		h[1668] = 1;
		Module1.ParseVuiParameters((H264Parser*)h, (SequenceParameterSet*)h, (RbspReader*)r);

		// The reader's bit position at 12 must land exactly on the last written bit.
		Assert.Equal(bits.Length, *(int*)(r + 12));
		Assert.Equal(new[] { 255, 4, 3 }, new[] { *(int*)(h + 1676), *(int*)(h + 1680), *(int*)(h + 1684) });
		Assert.Equal(new[] { 1001, 60000 }, new[] { *(int*)(h + 1728), *(int*)(h + 1732) });
		int* hrd = (int*)(h + 1740);
		// Each CPB entry's rate, size and CBR flag sit side by side: 9, 300 and 1, then 0, 0 and
		// 0.
		Assert.Equal(new[] { 1, 4, 6, 9, 300, 1, 0, 0, 0 }, new[] { hrd[0], hrd[1], hrd[2], hrd[3], hrd[4], hrd[5], hrd[6], hrd[7], hrd[8] });
		Assert.Equal(new[] { 23, 22, 21, 24 }, new[] { hrd[99], hrd[100], hrd[101], hrd[102] });
		Assert.Equal(0, h[2152]);
		Assert.Equal(1, h[2568]);
		Assert.Equal(new[] { 2, 1, 15, 16, 0, 4 }, new[] { *(int*)(h + 2572), *(int*)(h + 2576), *(int*)(h + 2580), *(int*)(h + 2584), *(int*)(h + 2588), *(int*)(h + 2592) });
	}

	[Fact]
	public void DpbSizeFollowsLevelHeaderAndVuiLimit()
	{
		byte* h = (byte*)Module1.AllocateMemory(266780);
		// An empty parser reports 16, and the Sps fields bring it down to 4.
		Assert.Equal(16, Module1.GetDpbSize((H264Parser*)h));
		Sps(h);
		Assert.Equal(4, Module1.GetDpbSize((H264Parser*)h));
		h[1668] = 1;
		h[2570] = 1;
		*(int*)(h + 2592) = 5;
		Assert.Equal(16, Module1.GetDpbSize((H264Parser*)h));
	}

	[Fact]
	public void CropOf1088LinesReports1080()
	{
		// Sps sets 119 and 67 at 1640 and 1644, giving the 1920 by 1088 picture (120 × 16 and 68 ×
		// 16) that the crop cuts to 1080 lines.
		byte* h = Sps((byte*)Module1.AllocateMemory(266780));
		h[83200] = 1;
		int* crop = (int*)Module1.AllocateMemory(16);
		Module1.GetCropRectangle((H264Parser*)h, 0u, (CropRectangle*)crop, false);
		Assert.Equal(new[] { 0, 0, 1920, 1080 }, new[] { crop[0], crop[1], crop[2], crop[3] });
	}

	[Fact]
	public void PocWrapsFrom14To1As17()
	{
		byte* poc = (byte*)Module1.AllocateMemory(24);
		*(int*)(poc + 4) = 14;
		// A previous value of 14 at offset 4 with 1 passed in yields 17 at offset 16.
		Module1.ComputePicOrderCnt((PicOrderCntState*)poc, (PicOrderCntState.PictureFlags*)Module1.AllocateMemory(4), 1, 0, 0u);
		Assert.Equal(17, *(int*)(poc + 16));
	}
}
