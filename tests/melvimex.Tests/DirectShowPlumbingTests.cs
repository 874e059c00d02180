/*
 * Drives DirectShow-style pin, renderer, clock, stream and allocator routines against zeroed
 * blocks from AllocateMemory, writing and reading fields by raw byte offset rather than through
 * the types. Each test builds its own objects, so the tests share no state.
 */
using System.Threading;
using Xunit;

public unsafe class DirectShowPlumbingTests
{
	/// <summary>
	/// Counts a block as still held when freeing it succeeds, so the probe itself frees the block
	/// and can be asked only once per block.
	/// </summary>
	private static bool IsHeld(void* block)
	{
		return Module1.FreeHeapBlock(Module1.GetProcessHeapHandle(), 0, (int)block) != 0;
	}

	[Fact]
	public void PinConnectsAndRendererWalksThroughASegment()
	{
		byte* pin = (byte*)Module1.AllocateMemory(156);
		byte* connection = (byte*)Module1.AllocateMemory(4);
		Assert.Equal(0, Module1.Connect((InputPin*)pin, (PinConnection*)connection));
		Assert.Equal((int)connection, *(int*)(pin + 152));
		// Connecting with a null connection returns a negative code and leaves the pointer that
		// the first call stored at offset 152 in place.
		Assert.Equal(-2147467261, Module1.Connect((InputPin*)pin, null));
		Assert.Equal((int)connection, *(int*)(pin + 152));

		RenderFilter* filter = (RenderFilter*)Module1.AllocateMemory(228);
		*(long*)((byte*)filter + 220) = 12345L;
		Assert.Equal(0, Module1.CheckMediaType(filter, (MediaType*)Module1.AllocateMemory(88)));
		// NewSegment clears the 64-bit value at offset 220, which is why 12345 is planted there
		// first.
		Assert.Equal(0, Module1.NewSegment(filter, 0L, 400000L, 1.0));
		Assert.Equal(0L, *(long*)((byte*)filter + 220));
		Assert.Equal(0, Module1.Stop(filter));
	}

	[Fact]
	public void SinkClockReleaseCountsDown()
	{
		byte* clock = (byte*)Module1.AllocateMemory(36);
		*(int*)(clock + 32) = 2;
		// Release decrements the count at offset 32 and returns the new value: 2 gives 1, then 0.
		Assert.Equal(1u, Module1.Release((SinkClock*)clock));
		Assert.Equal(0u, Module1.Release((SinkClock*)clock));
	}

	[Fact]
	public void OutputStreamIsIdleWhileTheFieldAt28IsZero()
	{
		byte* stream = (byte*)Module1.AllocateMemory(32);
		Assert.Equal(1, Module1.IsIdle((OutputStream*)stream));
		*(int*)(stream + 28) = 1;
		Assert.Equal(0, Module1.IsIdle((OutputStream*)stream));
	}

	[Fact]
	public void DestroyingAnOutputPinFreesItsAllocator()
	{
		byte* pin = (byte*)Module1.AllocateMemory(156);
		void* allocator = Module1.AllocateMemory(16);
		*(int*)(pin + 152) = (int)allocator;
		// Destroy zeroes the allocator pointer at 152 and frees the allocator, so IsHeld finds it
		// gone.
		Assert.Equal(0, Module1.Destroy((OutputPin*)pin));
		Assert.Equal(0, *(int*)(pin + 152));
		Assert.False(IsHeld(allocator));
	}

	[Fact]
	public void AllocatorHolderResetKeepsTheSamePointerAndReplacesAnother()
	{
		int* holder = (int*)Module1.AllocateMemory(4);
		OutputPin.Allocator* kept = (OutputPin.Allocator*)Module1.AllocateMemory(16);
		OutputPin.Allocator* replaced = (OutputPin.Allocator*)Module1.AllocateMemory(16);
		OutputPin.Allocator* next = (OutputPin.Allocator*)Module1.AllocateMemory(16);
		*holder = (int)kept;
		// Resetting to the pointer already held keeps it allocated, while resetting to another
		// frees the old one and stores the new.
		Module1.Reset((AllocatorHolder*)holder, kept);
		Assert.Equal((int)kept, *holder);
		Assert.True(IsHeld(kept));
		*holder = (int)replaced;
		Module1.Reset((AllocatorHolder*)holder, next);
		Assert.Equal((int)next, *holder);
		Assert.False(IsHeld(replaced));
	}

	[Fact]
	public void ForwardAudioSampleSignalsTheEventOnlyForASample()
	{
		byte* renderer = (byte*)Module1.AllocateMemory(409);
		int handle = NativeHandles.Open(new ManualResetEvent(false));
		*(int*)(renderer + 84) = handle;
		// A null sample returns 0 and leaves the event at offset 84 unsignalled, so the
		// zero-timeout wait is nonzero. A real sample returns 1 and signals it.
		Assert.Equal(0, Module1.ForwardAudioSample((AudioRenderer*)renderer, null));
		Assert.NotEqual(0u, Module1.WaitForSingleObject(handle, 0u));
		Assert.Equal(1, Module1.ForwardAudioSample((AudioRenderer*)renderer, (dx*)Module1.AllocateMemory(4)));
		Assert.Equal(0u, Module1.WaitForSingleObject(handle, 0u));
	}
}
