/*
 * Exercises the field and frame timestamp routines, the 90 kHz conversions and a frame clock
 * through raw heap blocks that are read back by offset. The helpers fill a 4-byte option block, a
 * two-int time base and a 24-byte state block; int 2 of the state carries the last frame in, and
 * ints 3 to 5 carry results out. Each test builds fresh blocks, except the clock test, whose calls
 * depend on their order.
 */
using Xunit;

public unsafe class TimestampTests
{
	static TimeStampState.Options* Options(byte restart, byte closed, byte select, byte secondOnly)
	{
		// The bytes are, in order: restart, closed, select, then which output select keeps.
		byte* options = (byte*)Module1.AllocateMemory(4);
		options[0] = restart;
		options[1] = closed;
		options[2] = select;
		options[3] = secondOnly;
		return (TimeStampState.Options*)options;
	}

	static int* TimeBase()
	{
		int* timeBase = (int*)Module1.AllocateMemory(8);
		timeBase[0] = 100;
		timeBase[1] = 10;
		return timeBase;
	}

	// Pattern {2,3,2}, time base {100,10}, offset 0, extra 1; outputs at ints 4 and 5.
	static int* Fields(TimeStampState.Options* options, uint frame, int lastFrame = 0, int* timeBase = null)
	{
		int* state = (int*)Module1.AllocateMemory(24);
		state[2] = lastFrame;
		int* pattern = (int*)Module1.AllocateMemory(12);
		pattern[0] = 2;
		pattern[1] = 3;
		pattern[2] = 2;
		Module1.ComputeFieldTimes((TimeStampState*)state, options, frame, 4, 3, (FieldPattern*)pattern, 0, (TimeBase*)(timeBase != null ? timeBase : TimeBase()), 1);
		return state;
	}

	static int* Frames(TimeStampState.Options* options, uint frame, int lastFrame = 0)
	{
		int* state = (int*)Module1.AllocateMemory(24);
		state[2] = lastFrame;
		Module1.ComputeFrameTimes((TimeStampState*)state, options, frame, 4);
		return state;
	}

	[Fact]
	public void PatternTwoThreeTwoAtIndexFiveGivesTwelve()
	{
		int* state = Fields(Options(0, 1, 0, 0), 5);
		// 12 is 2+3+2+2+3, the pattern cycled up to index 5, added to base 100; the second output
		// is base 10 plus 112 plus the extra 1.
		Assert.Equal(100 + 12, state[4]);
		Assert.Equal(10 + 112 + 1, state[5]);
	}

	[Fact]
	public void LowerFrameThanLastCallAddsOneCounterRange()
	{
		int* fields = Fields(Options(0, 1, 0, 0), 3, 10);
		// Frame 3 is below the last frame, 10, so it becomes the new last frame and adds 256 to
		// int 3; frame times then come to (256+3)*2 = 518.
		Assert.Equal(3, fields[2]);
		Assert.Equal(256, fields[3]);
		int* frames = Frames(Options(0, 1, 0, 0), 3, 10);
		Assert.Equal(256, frames[3]);
		Assert.Equal((256 + 3) * 2, frames[4]);
	}

	[Fact]
	public void OptionBytesRestartAndSelectOutputs()
	{
		// The time base is passed in so the test can see its first int zeroed; the first output is
		// then 0+2+3+2 = 7.
		int* timeBase = TimeBase();
		int* restarted = Fields(Options(1, 1, 0, 0), 3, 10, timeBase);
		Assert.Equal((0, 0, 7), (restarted[3], timeBase[0], restarted[4]));
		restarted = Frames(Options(1, 1, 0, 0), 3, 10);
		Assert.Equal((0, 0), (restarted[3], restarted[4]));

		int* second = Fields(Options(0, 1, 1, 1), 5);
		Assert.Equal((0, 113), (second[4], second[5]));
		int* first = Fields(Options(0, 1, 1, 0), 5);
		Assert.Equal((112, 0), (first[4], first[5]));
		second = Frames(Options(0, 1, 1, 1), 3);
		Assert.Equal((0, 6), (second[4], second[5]));
		first = Frames(Options(0, 1, 1, 0), 3);
		Assert.Equal((6, 0), (first[4], first[5]));
	}

	[Fact]
	public void FrameTimesCountHalfFrames()
	{
		// Frame 3 gives 6 with the closed byte set and one less, 5, without it.
		Assert.Equal(5, Frames(Options(0, 0, 0, 0), 3)[4]);
		Assert.Equal(6, Frames(Options(0, 1, 0, 0), 3)[4]);
	}

	[Fact]
	public void NinetyKilohertzConversionsKeepTheSentinel()
	{
		Assert.Equal(90000UL, Module1.ReferenceTimeToPts(10000000L));
		Assert.Equal(10000000L, Module1.PtsToReferenceTime(90000UL));
		Assert.Equal(ulong.MaxValue, Module1.ReferenceTimeToPts(-10000000L));
		Assert.Equal(-10000000L, Module1.PtsToReferenceTime(ulong.MaxValue));
	}

	[Fact]
	public void FrameClockHandsOutStartAndStopTimes()
	{
		byte* clock = (byte*)Module1.AllocateMemory(16);
		*(double*)clock = 25.0;
		long start, stop;
		// At a rate of 25.0, each call steps 10,000,000/25 = 400,000 from where the last call
		// stopped.
		Assert.Equal(0, Module1.GetNextFrameTimes((FrameClock*)clock, &start, &stop));
		Assert.Equal((0L, 400000L), (start, stop));
		Module1.GetNextFrameTimes((FrameClock*)clock, &start, &stop);
		Assert.Equal((400000L, 800000L), (start, stop));
		*(double*)clock = 0;
		Assert.Equal(-2147467259, Module1.GetNextFrameTimes((FrameClock*)clock, &start, &stop));
		// The rate is still 0 here, yet the code differs from the one above, so the null pointer
		// is checked before the rate.
		Assert.Equal(-2147467261, Module1.GetNextFrameTimes((FrameClock*)clock, null, &stop));
	}
}
