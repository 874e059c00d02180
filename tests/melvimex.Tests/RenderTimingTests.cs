/*
 * Exercises the video renderer's render lock and busy check on a zeroed 592-byte block. The lock
 * mutex handle is at 388, the done event at 352, the locked flag at 392 and the sample times at
 * 512 and 520. Ownership is checked from a second thread, because the thread that holds a mutex
 * could take it again.
 */
using System.Threading;
using melvimex;
using Xunit;

public unsafe class RenderTimingTests
{
	static void OnOtherThread(ThreadStart work)
	{
		var thread = new Thread(work);
		thread.Start();
		thread.Join();
	}

	/// <summary>
	/// A zero-timeout wait on another thread either takes the mutex and releases it at once, or
	/// reports that it timed out.
	/// </summary>
	static uint TryLockElsewhere(int mutex)
	{
		uint result = 0;
		OnOtherThread(() =>
		{
			result = Module1.WaitForSingleObject(mutex, 0u);
			if (result == 0)
				Module1.ReleaseMutex(mutex);
		});
		return result;
	}

	[Fact]
	public void LockThenUnlockFreesTheMutexAndSignalsTheEvent()
	{
		byte* r = (byte*)Module1.AllocateMemory(592);
		int mutex = Module1.CreateMutex(0, 0, 0);
		var done = new ManualResetEvent(false);
		*(int*)(r + 388) = mutex;
		*(int*)(r + 352) = NativeHandles.Open(done);

		// Locking for time 100000 sets the flag and stores the time, and a second thread now times
		// out.
		Assert.True(Module1.LockRender((VideoRenderer*)r, false, 100000));
		Assert.Equal((1, 100000L), (r[392], *(long*)(r + 512)));
		Assert.True(Module1.IsBusy((VideoRenderer*)r));
		Assert.Equal(258u, TryLockElsewhere(mutex));

		// Unlocking on the owning thread keeps the same mutex, releases it and signals the done
		// event.
		Module1.UnlockRender((VideoRenderer*)r, false, 100000);
		Assert.Equal(0, r[392]);
		Assert.Equal(mutex, *(int*)(r + 388));
		Assert.Equal(0u, TryLockElsewhere(mutex));
		Assert.True(done.WaitOne(0));
	}

	[Fact]
	public void LateOrHandledSampleRecordsNothing()
	{
		byte* r = (byte*)Module1.AllocateMemory(592);
		*(long*)(r + 576) = 1000;
		// With 1000 at 576, time 51000 is refused. With the int at 112 set, 51001 is accepted, but
		// the flag and times stay zero.
		Assert.False(Module1.LockRender((VideoRenderer*)r, false, 51000));
		*(int*)(r + 112) = 1;
		Assert.True(Module1.LockRender((VideoRenderer*)r, false, 51001));
		Assert.Equal((0, 0, 0L), (r[392], r[528], *(long*)(r + 512)));
	}

	[Fact]
	public void ImmediateSampleStoresItsTimeWithoutWaiting()
	{
		byte* r = (byte*)Module1.AllocateMemory(592);
		// An immediate sample stores its time at 520 and 512 and sets the bytes at 529 and 530
		// without taking the lock.
		Assert.True(Module1.LockRender((VideoRenderer*)r, true, 777));
		Assert.Equal((777L, 777L), (*(long*)(r + 520), *(long*)(r + 512)));
		Assert.Equal((1, 1, 0), (r[529], r[530], r[392]));
	}

	[Fact]
	public void BusyCheckThrowsAfterThirtySeconds()
	{
		byte* r = (byte*)Module1.AllocateMemory(592);
		r[0x210] = 1;
		*(long*)(r + 0x218) = NanoClock.Now - 31000000000L;
		Assert.Throws<DShowTimeoutException>(() => Module1.IsBusy((VideoRenderer*)r));
		Assert.Equal(0, r[0x210]);
	}

	[Fact]
	public void UnlockFromAnotherThreadRecreatesTheMutex()
	{
		byte* r = (byte*)Module1.AllocateMemory(592);
		int mutex = Module1.CreateMutex(0, 0, 0);
		*(int*)(r + 388) = mutex;
		Assert.True(Module1.LockRender((VideoRenderer*)r, false, 100000));

		// The other thread cannot release a mutex owned by this one, so the unlock swaps in a new
		// mutex, closes the old handle and still clears the flag.
		OnOtherThread(() => Module1.UnlockRender((VideoRenderer*)r, false, 100000));
		int fresh = *(int*)(r + 388);
		Assert.NotEqual(mutex, fresh);
		Assert.Null(NativeHandles.Get(mutex));
		Assert.Equal(0, r[392]);
		Assert.Equal(0u, TryLockElsewhere(fresh));
	}
}
