/*
 * Checks encoder presets, frame-size alignment, buffer sizing, a system-memory frame allocator and
 * the result checks that turn negative codes into exceptions. Settings blocks are zeroed memory
 * whose fields are read back by byte offset. The allocator test shows the required order: Init
 * makes the buffer allocator, and AllocBuffer must run before LockBuffer, UnlockBuffer and
 * FreeBuffer.
 */
using melvimex;
using Xunit;

public unsafe class EncoderSettingsTests
{
	[Fact]
	public void PresetsFillProfileRateControlAndTheExtensionChain()
	{
		byte* te = (byte*)Module1.AllocateMemory(720);
		// Initialize runs first so that SetMain31Vbr only overrides its own fields.
		Module1.Initialize((H264EncoderSettings*)te, true, 4000);
		Module1.SetMain31Vbr((H264EncoderSettings*)te, 2000);
		Assert.Equal(77, *(short*)(te + 324));
		Assert.Equal(31, *(short*)(te + 326));
		Assert.Equal(2, *(short*)(te + 340));
		Assert.Equal(4, *(short*)(te + 314));
		// The extension chain has a pointer at 392 to the slot at 688 with a count of 1 at 396,
		// and 688 points on to 624. The block at 624 starts with the tag 0x504F4443 followed by
		// 64.
		Assert.Equal((int)(te + 688), *(int*)(te + 392));
		Assert.Equal(1, *(short*)(te + 396));
		Assert.Equal((int)(te + 624), *(int*)(te + 688));
		Assert.Equal(0x504F4443, *(int*)(te + 624));
		Assert.Equal(64, *(int*)(te + 628));

		byte* tc = (byte*)Module1.AllocateMemory(720);
		// The MPEG-2 CBR preset writes 1 at 340, where the H.264 VBR preset wrote 2, and puts 6000
		// in both words at 346 and 348 for a rate of 8000000.
		Module1.SetMainLevelCbr((Mpeg2EncoderSettings*)tc, false, false, 8000000);
		Assert.Equal(1, *(short*)(tc + 340));
		Assert.Equal(6000, *(ushort*)(tc + 346));
		Assert.Equal(6000, *(ushort*)(tc + 348));
	}

	[Fact]
	public void HeightAlignsTo16ProgressiveAnd32Interlaced()
	{
		ti* ti = (ti*)Module1.AllocateMemory(452);
		byte* abl = (byte*)Module1.AllocateMemory(68);
		*(short*)((byte*)ti + 314) = 1;
		// Width and height are rounded up and the requested height is kept at 46. With mode 1 at
		// 314, 1918 becomes 1920 and 1100 becomes 1104 (69 × 16). With mode 2, 1100 becomes 1120
		// (35 × 32).
		Assert.Equal(0, Module1.SetFrameSize(ti, (FrameInfo*)abl, 1918, 1100));
		Assert.Equal(1920, *(ushort*)(abl + 36));
		Assert.Equal(1104, *(ushort*)(abl + 38));
		Assert.Equal(1100, *(ushort*)(abl + 46));
		*(short*)((byte*)ti + 314) = 2;
		Module1.SetFrameSize(ti, (FrameInfo*)abl, 1918, 1100);
		Assert.Equal(1120, *(ushort*)(abl + 38));
	}

	[Fact]
	public void BufferSizeIs256UnlessTheBlocksDiffer()
	{
		byte* ti = (byte*)Module1.AllocateMemory(452);
		uint size;
		// On a zeroed block the size is 256. A nonzero byte at 293 raises it to 1024 and sets the
		// int at 448 to 1.
		Module1.crh((ti*)ti, &size);
		Assert.Equal(256u, size);
		ti[288 + 5] = 1;
		Module1.crh((ti*)ti, &size);
		Assert.Equal(1024u, size);
		Assert.Equal(1, *(int*)(ti + 448));
	}

	[Fact]
	public void AllocatorIsMadeOnceAndChecksTagAndFlag()
	{
		byte* abj = (byte*)Module1.AllocateMemory(208);
		// The pointer to the buffer allocator lives at 200. A second Init keeps the same pointer
		// instead of making another.
		Assert.Equal(0, (int)Module1.Init((SysMemFrameAllocator*)abj, (AllocatorParams*)null));
		int first = *(int*)(abj + 200);
		Module1.Init((SysMemFrameAllocator*)abj, (AllocatorParams*)null);
		Assert.Equal(first, *(int*)(abj + 200));
		SysMemBufferAllocator* aci = (SysMemBufferAllocator*)first;

		void* mid;
		byte* data;
		// A buffer allocated with flag 0x40 starts with the tag 0x46465542 and hands out data 32
		// bytes past its start.
		Assert.Equal(0, (int)Module1.AllocBuffer(aci, 100u, (ushort)0x40, &mid));
		Assert.Equal(0x46465542, *(int*)mid);
		Assert.Equal(0, (int)Module1.LockBuffer(aci, mid, &data));
		Assert.True(data == (byte*)mid + 32);
		Assert.Equal(0, (int)Module1.UnlockBuffer(aci, mid));
		Assert.Equal(0, (int)Module1.FreeBuffer(aci, mid));

		void* bad = Module1.AllocateMemory(64);
		// A block that does not carry the tag gets -6 from lock, unlock and free alike. Allocating
		// with flag 0x100 instead of 0x40 gets -3.
		Assert.Equal(-6, (int)Module1.LockBuffer(aci, bad, &data));
		Assert.Equal(-6, (int)Module1.UnlockBuffer(aci, bad));
		Assert.Equal(-6, (int)Module1.FreeBuffer(aci, bad));
		Assert.Equal(-3, (int)Module1.AllocBuffer(aci, 100u, (ushort)0x100, &mid));
	}

	[Fact]
	public void RequestsNeedAMemoryTypeAndTheAllocatorFlag0x40()
	{
		byte* tu = (byte*)Module1.AllocateMemory(92);
		SysMemFrameAllocator* abj = (SysMemFrameAllocator*)Module1.AllocateMemory(208);
		// A null request gives -2, and a zero type word at 84 gives -3. Without an allocator,
		// 0x100 alone passes, but a SysMemFrameAllocator also needs the 0x40 bit, so only 0x140
		// passes.
		Assert.Equal(-2, (int)Module1.CheckRequestType((BaseFrameAllocator*)null, (FrameAllocRequest*)null));
		Assert.Equal(-3, (int)Module1.CheckRequestType((BaseFrameAllocator*)null, (FrameAllocRequest*)tu));
		*(ushort*)(tu + 84) = 0x100;
		Assert.Equal(0, (int)Module1.CheckRequestType((BaseFrameAllocator*)null, (FrameAllocRequest*)tu));
		Assert.Equal(-3, (int)Module1.CheckRequestType(abj, (FrameAllocRequest*)tu));
		*(ushort*)(tu + 84) = 0x140;
		Assert.Equal(0, (int)Module1.CheckRequestType(abj, (FrameAllocRequest*)tu));
	}

	[Fact]
	public void NegativeHresultThrowsNormalErrorPositivePasses()
	{
		// Negative codes throw NormalError with the code in the message, and the proxy check
		// appends its context after a newline. A positive code returns quietly.
		Assert.Equal("IntelMSDKEncoder error: hr = -5", Assert.Throws<NormalError>(() => Module1.CheckIntelEncoderResult(-5)).Message);
		Assert.Throws<NormalError>(() => Module1.CheckTypicalEncoderResult(-5));
		Assert.Throws<NormalError>(() => Module1.CheckMcbdEncoderResult(-5));
		Assert.Equal("error @ ProxyHelper: hr = -5\nctx", Assert.Throws<NormalError>(() => Module1.CheckProxyHelperResult(-5, "ctx")).Message);
		Module1.CheckIntelEncoderResult(1);
		Module1.CheckTypicalEncoderResult(1);
		Module1.CheckMcbdEncoderResult(1);
		Module1.CheckProxyHelperResult(1, "ctx");
	}
}
