/*
 * Tests that notifications sent through a callback block reach the events of the DShowCapture it
 * refers to. They also check that each handle free zeroes its slot and lets the held object be
 * collected. Handles are GCHandle values kept as 32-bit ints.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using melvimex;
using Xunit;

public unsafe class CaptureNotificationTests
{
	/// <summary>
	/// A normal GCHandle keeps its target alive until it is freed; its IntPtr is narrowed to the
	/// int a slot holds.
	/// </summary>
	static int Handle(object target) => (int)GCHandle.ToIntPtr(GCHandle.Alloc(target));

	// The object is made on a thread that then ends, so no stack of this thread keeps it alive.
	static WeakReference Fill(int* slot)
	{
		WeakReference target = null;
		var thread = new Thread(() =>
		{
			var made = new object();
			*slot = Handle(made);
			target = new WeakReference(made);
		});
		thread.Start();
		thread.Join();
		return target;
	}

	[Fact]
	public void RendererNewsReachesTheCaptureEvents()
	{
		var capture = new DShowCapture();
		var error = new Exception("render");
		var seen = new List<string>();
		capture.RenderedSampleVideoData += () => seen.Add("rendered");
		capture.ResolutionChanged += (width, height) => seen.Add($"size {width}x{height}");
		capture.RenderingError += e => seen.Add(ReferenceEquals(e, error) ? "error" : "other error");
		capture.AnalyzedGrabInfo += (first, second) => seen.Add($"grab {first} {second}");
		// The capture's handle goes at offset 96 of a zero-filled 100-byte callback block.
		dc* callback = (dc*)Module1.AllocateMemory(100);
		*(int*)((byte*)callback + 96) = Handle(capture);
		Module1.NotifyRenderedSampleVideoData(callback);
		Module1.NotifyResolutionChanged(callback, 1920, 1080);
		Module1.NotifyRenderingError(callback, error);
		Module1.NotifyAnalyzedGrabInfo(callback, true, false);
		// The events fire in call order with their arguments unchanged, and the error arrives as
		// the same instance.
		Assert.Equal(new[] { "rendered", "size 1920x1080", "error", "grab True False" }, seen);
	}

	// Each free zeroes its slot and releases the handle, so the object it held can be collected.
	[Fact]
	public void FreedSlotReadsZeroAndItsHandleIsReleased()
	{
		// One free per slot type, each given the same raw 4-byte slot.
		var frees = new Action<IntPtr>[]
		{
			p => Module1.FreeGcRoot((fa*)p), p => Module1.FreeGcRoot((fb*)p),
			p => Module1.FreeGcRoot((fc*)p), p => Module1.FreeGcRoot((TextureSetRoot*)p),
			p => Module1.FreeHandle((ObjectHandle*)p), p => Module1.FreeHandle((ByteArrayHandle*)p),
			p => Module1.FreeHandle((CallbackHandle*)p), p => Module1.FreeGcRoot((jc*)p), p => Module1.FreeGcRoot((ScheduleHelperRoot*)p),
		};
		foreach (var free in frees)
		{
			int* slot = (int*)Module1.AllocateMemory(4);
			WeakReference target = Fill(slot);
			GC.Collect();
			// Only the handle in the slot still reaches the object, so it survives the collection.
			Assert.True(target.IsAlive);
			free((IntPtr)slot);
			Assert.Equal(0, *slot);
			GC.Collect();
			Assert.False(target.IsAlive);
			Module1.FreeMemory(slot);
		}
	}
}
