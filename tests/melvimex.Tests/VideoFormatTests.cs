/*
 * Checks how video format blocks fill a renderer's size, stride, frame duration, interlace flag
 * and aspect ratio, and tests the aspect and frame rate helpers. Helpers write raw header blocks
 * at fixed offsets and pass them with a 592-byte renderer block, which the tests then read back by
 * offset.
 */
using System;
using Xunit;

public unsafe class VideoFormatTests
{
	static readonly Guid FormatVideoInfo = new Guid("05589f80-c356-11ce-bf01-00aa0055595a");

	static int I(byte* p, int offset) => *(int*)(p + offset);

	static hx* Vih(int width, int height)
	{
		// The width goes at 52, the height at 56 and 32 at 62; the 32 yields 4 bytes per pixel and
		// a stride of 1920 × 4 = 7680 in the test below.
		byte* p = (byte*)Module1.AllocateMemory(88);
		*(int*)(p + 52) = width;
		*(int*)(p + 56) = height;
		*(ushort*)(p + 62) = 32;
		return (hx*)p;
	}

	static byte* Parse2(int width, int height, int flags, int aspectX, int aspectY)
	{
		byte* r = (byte*)Module1.AllocateMemory(592);
		byte* p = (byte*)Module1.AllocateMemory(112);
		*(int*)(p + 48) = flags;
		*(int*)(p + 56) = aspectX;
		*(int*)(p + 60) = aspectY;
		*(int*)(p + 76) = width;
		*(int*)(p + 80) = height;
		Module1.ParseVideoInfoHeader2((VideoRenderer*)r, (hw*)p);
		return r;
	}

	static byte* Parse(hx* header)
	{
		byte* r = (byte*)Module1.AllocateMemory(592);
		Module1.ParseVideoInfoHeader((VideoRenderer*)r, header);
		return r;
	}

	[Fact]
	public void MediaTypeFormatGivesTheRendererItsSizeAndAspect()
	{
		byte* mediaType = (byte*)Module1.AllocateMemory(72);
		*(Guid*)(mediaType + 44) = FormatVideoInfo;
		hx* header = Vih(1920, 1080);
		*(long*)((byte*)header + 40) = 333667;
		*(int*)(mediaType + 68) = (int)header;
		Guid* expected = (Guid*)Module1.AllocateMemory(16);
		*(Guid*)expected = FormatVideoInfo;

		Assert.Equal(1, Module1.IsEqualGuid(Module1.GetMediaTypeFormatType((dj*)mediaType), expected));
		byte* r = Parse((hx*)Module1.GetMediaTypeFormat((dj*)mediaType));
		Assert.Equal(new[] { 1920, 1080, 7680, 4, 1920, 1080 }, new[] { I(r, 356), I(r, 360), I(r, 364), I(r, 368), I(r, 372), I(r, 376) });
		// The long at header offset 40 reaches renderer offset 488 unchanged.
		Assert.Equal(333667L, *(long*)(r + 488));
		Assert.Equal(0, r[545]);
		Assert.Equal((16, 9), (I(r, 552), I(r, 556)));
	}

	[Fact]
	public void VideoInfoHeaderReports1440And1088FramesAs16By9()
	{
		byte* r = Parse(Vih(1440, 1080));
		Assert.Equal((16, 9), (I(r, 552), I(r, 556)));
		r = Parse(Vih(1920, 1088));
		// A height of 1088 is reported as 1080 at offset 360 while offset 376 keeps 1088, and
		// 1920:1080 reduces to 16:9.
		Assert.Equal((1080, 1088), (I(r, 360), I(r, 376)));
		Assert.Equal((16, 9), (I(r, 552), I(r, 556)));
	}

	[Fact]
	public void VideoInfoHeader2TakesInterlaceAndAspectFromTheHeader()
	{
		byte* r = Parse2(720, 480, 1, 4, 3);
		// A flags value of 1 at header offset 48 sets byte 545.
		Assert.Equal(1, r[545]);
		Assert.Equal((4, 3), (I(r, 552), I(r, 556)));
		r = Parse2(1920, 1088, 0, 1920, 1088);
		Assert.Equal(0, r[545]);
		Assert.Equal(1080, I(r, 360));
		Assert.Equal((16, 9), (I(r, 552), I(r, 556)));
		r = Parse2(720, 576, 0, 0, 0);
		// With no aspect given, 720:576 reduces by 144 to 5:4.
		Assert.Equal((5, 4), (I(r, 552), I(r, 556)));
	}

	[Fact]
	public void AdjustAspectRatioForcesWidthOrHeight()
	{
		int width = 1440, height = 1080;
		Assert.True(Module1.AdjustAspectRatio(16, 9, &width, &height, true));
		// With true, the width is forced to 1080 × 16 / 9 = 1920; with false, the height becomes
		// 1440 × 9 / 16 = 810.
		Assert.Equal((1920, 1080), (width, height));
		width = 1440;
		Assert.True(Module1.AdjustAspectRatio(16, 9, &width, &height, false));
		Assert.Equal((1440, 810), (width, height));
	}

	[Fact]
	public void FrameRateBecomesAFraction()
	{
		uint n, d;
		// The 12.345 case shows the fraction is not reduced to lowest terms.
		foreach (var (rate, num, den) in new[] { (25.0, 25u, 1u), (29.97, 30000u, 1001u), (12.345, 123450u, 10000u) })
		{
			Assert.Equal(0, (int)Module1.ConvertFrameRate(rate, &n, &d));
			Assert.Equal((num, den), (n, d));
		}
	}
}
