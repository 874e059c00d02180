using System.Threading;
using melvimex;
using Xunit;

public unsafe class AudioRingTests
{
	static AudioDeque* NewRing(int capacity)
	{
		// Only the storage pointer at 4 and the capacity at 8 are set; every other field stays 0,
		// which makes an empty ring.
		byte* q = (byte*)Module1.AllocateMemory(32);
		*(int*)(q + 4) = (int)Module1.AllocateMemory((uint)capacity * 4);
		*(int*)(q + 8) = capacity;
		return (AudioDeque*)q;
	}

	[Fact]
	public void SilenceIsCountedAndPoppedAcrossTheWrap()
	{
		using (var ring = new AudioDequeManaged(8, 48000, 2))
		{
			ring.pushBackSilence(6);
			// With two channels, 4 data values are 2 samples, and the read position ends at 4.
			Assert.Equal(2, ring.popAudioPacket(4).sampleCount);
			// Writing 4 values from position 6 wraps the write position to 2.
			ring.pushBackSilence(4);
			Assert.Equal(6, ring.getCount());
			Assert.Equal(2, ring.getEmptyCount());
			Assert.Equal(10, ring.getTotalCount());
			// This read starts at 4 and crosses the end of the 8 slots; silence reads as zeros.
			AudioPacket packet = ring.popAudioPacket(6);
			Assert.Equal(3, packet.sampleCount);
			Assert.Equal(6, packet.dataCount);
			Assert.Equal(new int[6], new[] { packet.samples[0], packet.samples[1], packet.samples[2], packet.samples[3], packet.samples[4], packet.samples[5] });
			Assert.Equal(0, ring.getCount());
		}
	}

	// Each width is converted to full scale and its second run starts after the samples already taken.
	[Fact]
	public void EachSampleWidthIsConvertedAndSplitAtTheEndOfStorage()
	{
		AudioDeque* q = NewRing(8);
		byte* src = (byte*)Module1.AllocateMemory(20);
		int* got = (int*)Module1.AllocateMemory(20);
		float[] floats = { 0.5f, -0.25f, 1f, -1f, 2f };
		for (int w = 1; w <= 5; w++)
		{
			for (int i = 0; i < 20; i++)
				src[i] = (byte)(i * 37 + 5);
			Module1.ClearAudioDeque(q);
			// Both positions end at 6, so the 5 samples below go into slots 6, 7, 0, 1 and 2, and
			// the pop ends at 3.
			Module1.PushBackAudioDeque(q, (int*)src, 6, 4);
			Module1.PopFrontAudioDeque(q, null, 6);
			*((byte*)q + 28) = (byte)(w == 5 ? 1 : 0);
			if (w == 1)
				Module1.PushBackAudioDeque(q, src, 5, 1);
			else if (w == 2)
				Module1.PushBackAudioDeque(q, (short*)src, 5, 2);
			else if (w == 3)
				Module1.PushBackAudioDeque(q, src, 5, 3);
			else
			{
				// Only the float pass writes floats; the 32-bit pass keeps the byte pattern.
				for (int i = 0; w == 5 && i < 5; i++)
					((float*)src)[i] = floats[i];
				Module1.PushBackAudioDeque(q, (int*)src, 5, 4);
			}
			Module1.PopFrontAudioDeque(q, got, 5);
			Assert.Equal(3, q->nextReadPos);
			for (int i = 0; i < 5; i++)
			{
				// An 8-bit sample is unsigned around 128 in the top byte, so src[0] = 5 gives -123
				// << 24. A float is scaled by 2^31, with 1 and 2 saturating at int.MaxValue.
				int expected = w == 1 ? (src[i] - 128) << 24 : w == 2 ? ((short*)src)[i] << 16
					: w == 3 ? src[3 * i] << 8 | src[3 * i + 1] << 16 | src[3 * i + 2] << 24
					: w == 4 ? ((int*)src)[i] : new[] { 1 << 30, -(1 << 29), int.MaxValue, int.MinValue, int.MaxValue }[i];
				Assert.Equal(expected, got[i]);
			}
		}
	}

	// The excess of a push is dropped, a full ring accepts 0, and a pop takes at most what is stored.
	[Fact]
	public void OverflowDropsTheExcessAndAFullRingAcceptsNothing()
	{
		AudioDeque* q = NewRing(4);
		int* s = (int*)Module1.AllocateMemory(24);
		int* got = (int*)Module1.AllocateMemory(24);
		for (int i = 0; i < 6; i++)
			s[i] = i + 1;
		Module1.PushBackAudioDeque(q, s, 6, 4);
		// The ring already holds 4 of 4, so nothing is added, and the dropped values are not
		// counted.
		Module1.PushBackAudioDeque(q, s + 4, 2, 4);
		Assert.Equal(4, q->inDataCount);
		Assert.Equal(4, q->totalCount);
		Assert.Equal(0, q->nextWritePos);
		Module1.PopFrontAudioDeque(q, got, 6);
		// got[4] keeps the heap's zero, which shows the pop wrote only the 4 stored values.
		Assert.Equal(new[] { 1, 2, 3, 4, 0 }, new[] { got[0], got[1], got[2], got[3], got[4] });
		Assert.Equal(0, q->inDataCount);
	}

	[Fact]
	public void WriteAudioSignalsOnlyWhenTheWholePacketWasTaken()
	{
		// The event handle is at 316, the buffer at 324, the buffer's size in bytes at 328, and
		// the count of shorts written at 344.
		byte* capture = (byte*)Module1.AllocateMemory(352);
		int signal = NativeHandles.Open(new ManualResetEvent(false));
		*(int*)(capture + 316) = signal;
		short* buffer = (short*)Module1.AllocateMemory(16);
		*(int*)(capture + 324) = (int)buffer;
		*(int*)(capture + 328) = 6;
		var packet = new AudioPacket(48000, 2) { sampleCount = 2, samples = (int*)Module1.AllocateMemory(16) };
		for (int i = 0; i < 4; i++)
			packet.samples[i] = (i + 1) << 16 | 0xFFFF;
		// Only 3 shorts fit, taken from the high halves, so the event stays unset and the wait
		// returns 258.
		Module1.WriteAudio((AudioCapture*)capture, packet, 4, 100);
		Assert.NotEqual(0u, Module1.WaitForSingleObject(signal, 0u));
		Assert.Equal(3, *(int*)(capture + 344));
		*(int*)(capture + 328) = 16;
		// With 8 shorts of room, the 4 new values follow the 3 already written, and the whole
		// packet fits.
		Module1.WriteAudio((AudioCapture*)capture, packet, 4, 200);
		Assert.Equal(0u, Module1.WaitForSingleObject(signal, 0u));
		Assert.Equal(7, *(int*)(capture + 344));
		Assert.Equal(100L, *(long*)(capture + 336));
		Assert.Equal(new short[] { 1, 2, 3, 1, 2, 3, 4 }, new[] { buffer[0], buffer[1], buffer[2], buffer[3], buffer[4], buffer[5], buffer[6] });
	}

	[Fact]
	public void WriteAudioWithNoBufferReleasesTheCaptureLock()
	{
		byte* capture = (byte*)Module1.AllocateMemory(352);
		Module1.WriteAudio((AudioCapture*)capture, new AudioPacket(48000, 2), 4, 100);
		// The monitor is re-entrant, so only another thread can show that the lock was released.
		var other = new Thread(() =>
		{
			Module1.EnterCriticalSection((CriticalSection*)(capture + 268));
			Module1.LeaveCriticalSection((CriticalSection*)(capture + 268));
		}) { IsBackground = true };
		other.Start();
		Assert.True(other.Join(5000));
	}
}
