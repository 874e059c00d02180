/*
 * Low-level helpers that read and write fields at fixed byte offsets of structures passed as raw
 * pointers, with addresses stored as 32-bit ints. The helpers cover several jobs: handle waits,
 * 4-byte back-pointer proxies, copy and range helpers for arrays of 4-byte and 24-byte elements,
 * byte-buffer assignment, and presets that write profile, level, rate and bit-rate fields into
 * settings blocks. Other helpers convert between 100-ns time units and a 90 kHz clock, and turn a
 * frame rate into a fraction with a GCD helper. A system-memory allocator hands out buffers behind
 * a 32-byte header that carries a fixed tag. The sc results use 0 for success and negative values
 * for failure, while the int results use negative 32-bit codes.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
	internal static unsafe void Swap(sbyte* h, sbyte* n)
	{
		// The exchange is skipped when both pointers name the same byte, so nothing is written in
		// that case.
		if ((IntPtr)h != (IntPtr)n)
		{
			sbyte w = *h;
			*h = *n;
			*n = w;
		}
	}

	internal static unsafe yn.yo* dbs(yn* h)
	{
		// Returns the address 224 bytes into h, typed as yn.yo, and reads no memory.
		return (yn.yo*)((IntPtr)h + 224);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool WaitForEvent(yn* h, uint n)
	{
		// True only when the handle at offset 324 is signalled within n milliseconds
		// (WaitForSingleObject gives 0).
		return (byte)(0u == WaitForSingleObject(*(int*)((IntPtr)h + 324), n) ? 1 : 0) != 0;
	}

	internal static unsafe sc CheckRequestType(BaseFrameAllocator* h, FrameAllocRequest* n)
	{
		// A null request gives -2; otherwise the result depends only on the 16-bit word at offset
		// 84.
		if (!((IntPtr)0 != (IntPtr)n))
		{
			return (sc)(-2);
		}
		int w;
		// If any bit of mask 3840 (0x0F00) is set, the request is accepted with 0; if none is set,
		// the result is -3.
		if ((ushort)(*(ushort*)((IntPtr)n + 84) & 3840) == 0)
		{
			w = -3;
		}
		else
		{
			w = 0;
		}
		return (sc)w;
	}

	internal static unsafe void FreeProxy(zo* h)
	{
		// Frees the block whose address sits in the first 4 bytes of h, which is where
		// AllocateProxy stores it; h itself is not cleared.
		FreeMemory(*(int*)h);
	}

	internal static unsafe zo* AllocateProxy(zo* h, zj* n)
	{
		// The new 4-byte block stores h, and h then stores the block, so each points at the other;
		// n is not used.
		void* w = AllocateMemory(4u);
		aa* x;
		aa* y = (aa*)w;
		bool done = false;
		// The done flag stays false only if an exception leaves the try block, and the finally
		// then hands the raw block to PlacementDelete.
		try
		{
			if (w != null)
			{
				*(int*)w = (int)h;
				x = (aa*)w;
				done = true;
			}
			else
			{
				// On allocation failure h receives 0 instead of an exception being raised.
				x = null;
				done = true;
			}
		}
		finally
		{
			if (!done)
			{
				PlacementDelete(y, w);
			}
		}
		*(int*)h = (int)x;
		return h;
	}

	internal static unsafe void Deallocate(zr* h, zp.zq* n, uint w)
	{
		// Only the element pointer n is released; h and the count w are ignored.
		FreeMemory(n);
	}

	internal static unsafe sc crh(sg* h, tm* n)
	{
		// Passes the int stored 4 bytes into h to crj as an address and returns crj's result
		// unchanged.
		return crj(*(int*)((IntPtr)h + 4), n);
	}

	internal static unsafe sc crh(tl* h, int* n)
	{
		// The inner result is discarded, so this overload always reports 0.
		crh(*(int*)((IntPtr)h + 432), n);
		return (sc)0;
	}

	internal static unsafe sc crj(tl* h)
	{
		// n addresses a critical section embedded 552 bytes into h, which guards the crh call
		// below.
		tl* n = (tl*)((IntPtr)h + 552);
		uint result = (uint)(*(int*)((IntPtr)h + 544));
		// When a handle is stored at 544, the byte at 548 is 1 for the whole wait. The method then
		// waits with no timeout (uint.MaxValue), closes the handle and clears both fields, so a
		// later call skips this block.
		if (result != 0)
		{
			*(sbyte*)((IntPtr)h + 548) = 1;
			WaitForSingleObject((int)result, uint.MaxValue);
			CloseHandle(*(int*)((IntPtr)h + 544));
			*(sbyte*)((IntPtr)h + 548) = 0;
			*(int*)((IntPtr)h + 544) = 0;
		}
		// crh(h) runs only while the section at offset 552 is held.
		EnterCriticalSection((CriticalSection*)n);
		crh(h);
		LeaveCriticalSection((CriticalSection*)n);
		return (sc)0;
	}

	/// <summary>
	/// Same pattern as the zo overload: the stored block address is freed and the slot is left as
	/// it is.
	/// </summary>
	internal static unsafe void FreeProxy(aam* h)
	{
		FreeMemory(*(int*)h);
	}

	internal static unsafe void FreeProxy(aas* h)
	{
		FreeMemory(*(int*)h);
	}

	internal static unsafe void crh(aaw* h)
	{
		FreeMemory(*(int*)h);
	}

	internal static unsafe void crh(aba* h)
	{
		FreeMemory(*(int*)h);
	}

	/// <summary>
	/// Same back-pointer scheme as the zo overload, storing 0 in h when the allocation fails.
	/// </summary>
	internal static unsafe aam* AllocateProxy(aam* h, aah* n)
	{
		void* w = AllocateMemory(4u);
		aa* x;
		aa* y = (aa*)w;
		bool done = false;
		try
		{
			if (w != null)
			{
				*(int*)w = (int)h;
				x = (aa*)w;
				done = true;
			}
			else
			{
				x = null;
				done = true;
			}
		}
		finally
		{
			if (!done)
			{
				PlacementDelete(y, w);
			}
		}
		*(int*)h = (int)x;
		return h;
	}

	internal static unsafe void Deallocate(abf* h, abb.abc* n, uint w)
	{
		// Frees n; h and w are not read.
		FreeMemory(n);
	}

	/// <summary>
	/// Same back-pointer scheme again, for aas.
	/// </summary>
	internal static unsafe aas* AllocateProxy(aas* h, aan* n)
	{
		void* w = AllocateMemory(4u);
		aa* x;
		aa* y = (aa*)w;
		bool done = false;
		try
		{
			if (w != null)
			{
				*(int*)w = (int)h;
				x = (aa*)w;
				done = true;
			}
			else
			{
				x = null;
				done = true;
			}
		}
		finally
		{
			if (!done)
			{
				PlacementDelete(y, w);
			}
		}
		*(int*)h = (int)x;
		return h;
	}

	internal static unsafe void Deallocate(abg* h, abd.abe* n, uint w)
	{
		FreeMemory(n);
	}

	/// <summary>
	/// Offsets 12, 16 and 20 act as start, end and a third bound. When start is nonzero, the
	/// elements from start to end are destroyed through the allocator at offset 8 before the start
	/// block is freed.
	/// </summary>
	internal static unsafe void Tidy(aag* h)
	{
		uint num = (uint)(*(int*)((IntPtr)h + 12));
		// All three fields are zeroed afterwards even when nothing was allocated, so a second Tidy
		// finds start 0 and only rewrites zeros.
		if (num != 0)
		{
			md dummy = default(md);
			md dummy2 = dummy;
			DestroyRange(num, *(int*)((IntPtr)h + 16), (aax*)((IntPtr)h + 8), dummy2);
			FreeMemory(*(int*)((IntPtr)h + 12));
		}
		*(int*)((IntPtr)h + 12) = 0;
		*(int*)((IntPtr)h + 16) = 0;
		*(int*)((IntPtr)h + 20) = 0;
	}

	internal static unsafe void Deallocate(aat* h, aaf** n, uint w)
	{
		FreeMemory(n);
	}

	/// <summary>
	/// Destroys elements from n up to w, using the allocator 8 bytes into h.
	/// </summary>
	internal static unsafe void DestroyRange(aag* h, uz* n, uz* w)
	{
		md dummy = default(md);
		md dummy2 = dummy;
		DestroyRange(n, w, (aax*)((IntPtr)h + 8), dummy2);
	}

	internal static unsafe void Deallocate(aax* h, uz* n, uint w)
	{
		FreeMemory(n);
	}

	internal static unsafe aaf** Fill(aae* h, aaf** n, uint w, aaf** x)
	{
		// Writes the 4-byte value at x into w consecutive slots from n. For example, w = 3 fills
		// three slots and returns n + 12 bytes, while w = 0 writes nothing and returns n; h is
		// unused.
		aaf** ptr = n;
		uint num = w;
		if (0u < w)
		{
			do
			{
				*(int*)ptr = *(int*)x;
				num--;
				ptr = (aaf**)((IntPtr)ptr + 4);
			}
			while (num > 0);
		}
		// The end address is computed from w rather than from ptr, and both give the same address.
		return (aaf**)((IntPtr)n + (int)(w * 4u));
	}

	internal static unsafe aaf** Copy(aae* h, aaf** n, aaf** w, aaf** x)
	{
		// The element count is the byte distance w - n shifted right by 2; for example, 40 bytes
		// apart gives 10 elements and a 40-byte move.
		uint num = (uint)(int)((long)w - (long)n >> 2);
		int num2 = (int)num * 4;
		// The result is x advanced past the copied bytes, and it is returned even when nothing
		// moves.
		IntPtr result = (IntPtr)x + num2;
		if (num > 0)
		{
			MoveMemory(x, (uint)num2, n, (uint)num2);
		}
		return (aaf**)result;
	}

	internal static unsafe aaf** CopyBackward(aaf** h, aaf** n, aaf** w)
	{
		// Moves the range [h, n) so that it ends at w and returns its new start; for example, 5
		// elements land at w - 20 through w.
		int num = (int)((long)n - (long)h >> 2);
		int num2 = num * 4;
		aaf** result = (aaf**)((IntPtr)w - num2);
		if (num > 0)
		{
			MoveMemory(result, (uint)num2, h, (uint)num2);
		}
		return result;
	}

	internal static unsafe uz* Copy(uz* h, uz* n, uz* w)
	{
		// The result is w plus the span of [h, n) in whole 24-byte elements; for example, sources
		// 72 bytes apart give w + 72.
		uz* result = (uz*)(((long)n - (long)h) / 24 * 24 + (long)w);
		uz* ptr = h;
		if (h != n)
		{
			// ptr2 holds the source-to-destination byte offset as a pointer value, so ptr2 + ptr
			// addresses the matching destination element at each step.
			uz* ptr2 = (uz*)((long)w - (long)h);
			do
			{
				// Each 24-byte element goes through Assign rather than a raw block move.
				Assign((uz*)((long)ptr2 + (long)ptr), ptr);
				ptr = (uz*)((IntPtr)ptr + 24);
			}
			while (ptr != n);
		}
		return result;
	}

	internal static unsafe uz* CopyBackward(uz* h, uz* n, uz* w)
	{
		// Returns w minus the span of [h, n). Walking from the last element back to h lets a
		// destination placed higher in the same buffer overlap the source without overwriting
		// elements not yet moved.
		uz* result = (uz*)((long)w - ((long)n - (long)h) / 24 * 24);
		uz* ptr = n;
		if (h != n)
		{
			uz* ptr2 = (uz*)((long)w - (long)n);
			do
			{
				ptr = (uz*)((IntPtr)ptr - 24);
				// Uses MoveAssign where the forward Copy uses Assign.
				MoveAssign((uz*)((long)ptr2 + (long)ptr), ptr);
			}
			while ((nint)ptr != (nint)h);
		}
		return result;
	}

	internal static unsafe void Construct(aax* h, uz* n, uz* w)
	{
		uz* ptr = n;
		void* ptr2 = n;
		bool flag = false;
		try
		{
			// A null n skips construction; h is unused. The flag stays false only if Construct
			// throws, and n then goes to PlacementDelete.
			if (n != null)
			{
				Construct(n, w);
				flag = true;
			}
			else
			{
				flag = true;
			}
		}
		finally
		{
			if (!flag)
			{
				PlacementDelete(ptr, ptr2);
			}
		}
	}

	internal static unsafe uz* Assign(uz* h, uz* n)
	{
		// Self-assignment does nothing. Offsets 12, 16 and 20 of a uz are read as start, end and
		// capacity end of a byte buffer.
		if (h != n)
		{
			int num = *(int*)((IntPtr)n + 16);
			int num2 = *(int*)((IntPtr)n + 12);
			uint num3 = (uint)(num - num2);
			// An empty source just clears h.
			if (num3 == 0)
			{
				Clear(h);
			}
			else
			{
				uint num4 = (uint)(*(int*)((IntPtr)h + 16));
				uint num5 = (uint)(*(int*)((IntPtr)h + 12));
				// If the source fits in h's current length, it overwrites the front and end
				// becomes start plus the source length; for example, h holding 10 bytes and a
				// 4-byte source leaves h with 4.
				if (num3 <= num4 - num5)
				{
					Copy((uint)num2, (uint)num, num5);
					*(int*)((IntPtr)h + 16) = *(int*)((IntPtr)h + 12) - *(int*)((IntPtr)n + 12) + *(int*)((IntPtr)n + 16);
				}
				else
				{
					int num6;
					if (num5 == 0)
					{
						num6 = 0;
					}
					else
					{
						// Capacity is the byte count from start to offset 20, or 0 when h has no
						// buffer, which forces the reallocation branch.
						num6 = *(int*)((IntPtr)h + 20) - (int)num5;
					}
					// If the source fits in capacity but is longer than h, the first h-length
					// bytes overwrite the existing content and the rest is appended after the old
					// end. For example, length 4, capacity 16 and a 10-byte source give 4 bytes
					// overwritten, 6 appended and an end at start + 10.
					if (num3 <= (uint)num6)
					{
						int num7 = *(int*)((IntPtr)n + 12);
						byte* ptr = (byte*)(num7 - (int)num5 + (int)num4);
						Copy(num7, ptr, num5);
						*(int*)((IntPtr)h + 16) = Copy(h, ptr, *(int*)((IntPtr)n + 16), *(int*)((IntPtr)h + 16));
					}
					else
					{
						// If the source is larger than capacity, the old buffer is freed, a buffer
						// of exactly the source length is requested, and the copy and end update
						// happen only when Allocate succeeds.
						if (num5 != 0)
						{
							FreeMemory(num5);
						}
						uint num8 = (uint)(*(int*)((IntPtr)n + 16) - *(int*)((IntPtr)n + 12));
						if (Allocate(h, num8))
						{
							*(int*)((IntPtr)h + 16) = Copy(h, *(int*)((IntPtr)n + 12), *(int*)((IntPtr)n + 16), *(int*)((IntPtr)h + 12));
						}
					}
				}
			}
		}
		return h;
	}

	internal static unsafe byte* UninitializedCopy(uz* h, byte* n, byte* w, byte* x)
	{
		// Copies the bytes [n, w) to x and returns x plus that count; equal n and w return x, and
		// h is unused.
		uint num = (uint)(int)((long)w - (long)n);
		IntPtr result = (IntPtr)x + (int)num;
		if (num > 0)
		{
			MoveMemory(x, num, n, num);
		}
		return (byte*)result;
	}

	internal static unsafe void crh(BaseFrameAllocator.abn* h)
	{
		// Frees the array whose address is stored in h, then zeroes the slot, so a second call
		// frees nothing.
		uint num = (uint)(*(int*)h);
		if (num != 0)
		{
			FreeArray(num);
		}
		*(int*)h = 0;
	}

	internal static unsafe int crj(uc* h, uc.ud* n)
	{
		// Always returns -2147467263 without reading either argument.
		return -2147467263;
	}

	internal static unsafe int crh(ti* h, dj* n, dj* w)
	{
		// Always reports 0.
		return 0;
	}

	internal static unsafe void Initialize(H264EncoderSettings* h, [MarshalAs(UnmanagedType.U1)] bool n, int w)
	{
		// Uses two regions inside h itself, a block at 624 headed by a fixed 32-bit tag and a
		// pointer slot at 688; w is stored in both 346 and 348.
		H264EncoderSettings* ptr = (H264EncoderSettings*)((IntPtr)h + 624);
		H264EncoderSettings* ptr2 = (H264EncoderSettings*)((IntPtr)h + 688);
		*(short*)((IntPtr)h + 336) = 1;
		*(short*)((IntPtr)h + 340) = 1;
		*(ushort*)((IntPtr)h + 346) = (ushort)w;
		*(ushort*)((IntPtr)h + 348) = (ushort)w;
		// n selects 4 when true and 1 when false for the field at 314.
		int num;
		if (!n)
		{
			num = 1;
		}
		else
		{
			num = 4;
		}
		// Afterwards offset 392 points to the slot at 688, that slot points to the block at 624,
		// and 396 counts one entry. These addresses point into h, so they no longer match if h's
		// bytes are copied elsewhere.
		int n2 = num;
		*(short*)((IntPtr)h + 314) = (short)n2;
		*(int*)ptr = 1347372099;
		*(int*)((IntPtr)h + 628) = 64;
		*(short*)((IntPtr)h + 680) = 16;
		*(int*)ptr2 = (int)ptr;
		*(int*)((IntPtr)h + 392) = (int)ptr2;
		*(short*)((IntPtr)h + 396) = 1;
		*(short*)((IntPtr)h + 344) = 3750;
	}

	/// <summary>
	/// Each preset writes only the offsets it lists, and every other field keeps whatever
	/// Initialize or an earlier preset stored, so the order of preset calls matters.
	/// </summary>
	internal static unsafe void SetBaseline30Cbr(H264EncoderSettings* h)
	{
		*(short*)((IntPtr)h + 324) = 66;
		*(short*)((IntPtr)h + 326) = 30;
		*(short*)((IntPtr)h + 334) = 1;
		*(short*)((IntPtr)h + 340) = 1;
		*(short*)((IntPtr)h + 346) = 1140;
		*(short*)((IntPtr)h + 352) = 3;
		*(short*)((IntPtr)h + 344) = 0;
	}

	/// <summary>
	/// n and w are truncated to 16 bits; for example, 40000 is stored as -25536.
	/// </summary>
	internal static unsafe void SetBaseline30Vbr(H264EncoderSettings* h, int n, int w)
	{
		*(short*)((IntPtr)h + 324) = 66;
		*(short*)((IntPtr)h + 326) = 30;
		*(short*)((IntPtr)h + 340) = 2;
		*(short*)((IntPtr)h + 346) = (short)n;
		*(short*)((IntPtr)h + 348) = (short)w;
		*(short*)((IntPtr)h + 334) = 1;
		*(short*)((IntPtr)h + 344) = 0;
	}

	internal static unsafe void SetMain31Vbr(H264EncoderSettings* h, int n, int w)
	{
		*(short*)((IntPtr)h + 324) = 77;
		*(short*)((IntPtr)h + 326) = 31;
		*(short*)((IntPtr)h + 340) = 2;
		*(short*)((IntPtr)h + 346) = (short)n;
		*(short*)((IntPtr)h + 348) = (short)w;
	}

	/// <summary>
	/// Performs exactly the same five writes as SetMain31Vbr(h, n, w).
	/// </summary>
	internal static unsafe void crd(H264EncoderSettings* h, int n, int w)
	{
		*(short*)((IntPtr)h + 324) = 77;
		*(short*)((IntPtr)h + 326) = 31;
		*(short*)((IntPtr)h + 340) = 2;
		*(short*)((IntPtr)h + 346) = (short)n;
		*(short*)((IntPtr)h + 348) = (short)w;
	}

	/// <summary>
	/// Same fields as the 3.1 overload, with 100 and 41 in place of 77 and 31.
	/// </summary>
	internal static unsafe void SetHigh41Vbr(H264EncoderSettings* h, int n, int w)
	{
		*(short*)((IntPtr)h + 324) = 100;
		*(short*)((IntPtr)h + 326) = 41;
		*(short*)((IntPtr)h + 340) = 2;
		*(short*)((IntPtr)h + 346) = (short)n;
		*(short*)((IntPtr)h + 348) = (short)w;
	}

	/// <summary>
	/// Leaves 326 untouched and stores n once as a ushort in both rate fields; for example, n =
	/// 70000 is stored as 4464.
	/// </summary>
	internal static unsafe void SetMainCbr(H264EncoderSettings* h, int n)
	{
		*(short*)((IntPtr)h + 324) = 77;
		*(short*)((IntPtr)h + 340) = 1;
		ushort num = (ushort)n;
		*(ushort*)((IntPtr)h + 346) = num;
		*(ushort*)((IntPtr)h + 348) = num;
		*(short*)((IntPtr)h + 352) = 3;
	}

	internal static unsafe void SetMain21Cbr(H264EncoderSettings* h, int n)
	{
		*(short*)((IntPtr)h + 324) = 77;
		*(short*)((IntPtr)h + 326) = 21;
		*(short*)((IntPtr)h + 340) = 1;
		ushort num = (ushort)n;
		*(ushort*)((IntPtr)h + 346) = num;
		*(ushort*)((IntPtr)h + 348) = num;
		*(short*)((IntPtr)h + 352) = 2;
		*(short*)((IntPtr)h + 344) = 0;
	}

	/// <summary>
	/// The second rate field is n doubled: n = 2000 gives 4000, while n = 16384 overflows to
	/// -32768.
	/// </summary>
	internal static unsafe void SetMain31Vbr(H264EncoderSettings* h, int n)
	{
		*(short*)((IntPtr)h + 324) = 77;
		*(short*)((IntPtr)h + 326) = 31;
		*(short*)((IntPtr)h + 340) = 2;
		*(short*)((IntPtr)h + 346) = (short)n;
		*(short*)((IntPtr)h + 348) = (short)(n << 1);
		*(short*)((IntPtr)h + 352) = 3;
		*(short*)((IntPtr)h + 344) = 0;
	}

	/// <summary>
	/// Takes no rate arguments; the fixed values 384 and 768 go to 346 and 348, with 60 at 332.
	/// </summary>
	internal static unsafe void SetBaselineVbr(H264EncoderSettings* h)
	{
		*(short*)((IntPtr)h + 324) = 66;
		*(short*)((IntPtr)h + 334) = 1;
		*(short*)((IntPtr)h + 332) = 60;
		*(short*)((IntPtr)h + 352) = 1;
		*(short*)((IntPtr)h + 340) = 2;
		*(short*)((IntPtr)h + 346) = 384;
		*(short*)((IntPtr)h + 348) = 768;
	}

	internal static unsafe void SetMain31Gop60Vbr(H264EncoderSettings* h, int n, int w)
	{
		*(short*)((IntPtr)h + 324) = 77;
		*(short*)((IntPtr)h + 326) = 31;
		*(short*)((IntPtr)h + 332) = 60;
		*(short*)((IntPtr)h + 340) = 2;
		*(short*)((IntPtr)h + 346) = (short)n;
		*(short*)((IntPtr)h + 348) = (short)w;
	}

	/// <summary>
	/// Differs from SetMain31Gop60Vbr only in leaving 326 as it was.
	/// </summary>
	internal static unsafe void SetMainGop60Vbr(H264EncoderSettings* h, int n, int w)
	{
		*(short*)((IntPtr)h + 324) = 77;
		*(short*)((IntPtr)h + 332) = 60;
		*(short*)((IntPtr)h + 340) = 2;
		*(short*)((IntPtr)h + 346) = (short)n;
		*(short*)((IntPtr)h + 348) = (short)w;
	}

	internal static unsafe void SetMainLevelCbr(Mpeg2EncoderSettings* h, [MarshalAs(UnmanagedType.U1)] bool n, [MarshalAs(UnmanagedType.U1)] bool w, int x)
	{
		int num;
		// w selects multipliers 4 and 3 when true, or 16 and 9 when false, and n selects 480 when
		// true or 576 when false.
		if (!w)
		{
			num = 16;
		}
		else
		{
			num = 4;
		}
		int num2 = num;
		int num3;
		if (!n)
		{
			num3 = 576;
		}
		else
		{
			num3 = 480;
		}
		// For example, n true and w false store 480 * 16 = 7680 at 310 and 9 * 720 = 6480 at 312.
		int num4 = num3;
		*(short*)((IntPtr)h + 310) = (short)(num4 * num2);
		int num5;
		if (!w)
		{
			num5 = 9;
		}
		else
		{
			num5 = 3;
		}
		int num6 = num5;
		*(short*)((IntPtr)h + 312) = (short)(num6 * 720);
		*(short*)((IntPtr)h + 324) = 64;
		*(short*)((IntPtr)h + 326) = 8;
		*(short*)((IntPtr)h + 336) = 2;
		*(short*)((IntPtr)h + 338) = 1;
		*(short*)((IntPtr)h + 314) = 4;
		*(short*)((IntPtr)h + 334) = 1;
		*(short*)((IntPtr)h + 332) = 15;
		*(short*)((IntPtr)h + 340) = 1;
		int num7;
		// x is capped at 6,000,000 and then divided by 1000 into both rate fields; 8,000,000
		// stores 6000 and 4,500,000 stores 4500.
		if (6000000 < x)
		{
			num7 = 6000000;
		}
		else
		{
			num7 = x;
		}
		ushort num8 = (ushort)(num7 / 1000);
		*(ushort*)((IntPtr)h + 346) = num8;
		*(ushort*)((IntPtr)h + 348) = num8;
	}

	internal static unsafe void SetHighLevelVbr(Mpeg2EncoderSettings* h, byte* n, int w, [MarshalAs(UnmanagedType.U1)] bool x)
	{
		*(short*)((IntPtr)h + 324) = 64;
		*(short*)((IntPtr)h + 326) = 4;
		*(short*)((IntPtr)h + 336) = 2;
		*(short*)((IntPtr)h + 338) = 1;
		int num;
		// x selects 4 when true and 1 when false for 314, as n does in Initialize.
		if (!x)
		{
			num = 1;
		}
		else
		{
			num = 4;
		}
		int num2 = num;
		*(short*)((IntPtr)h + 314) = (short)num2;
		*(short*)((IntPtr)h + 334) = 2;
		*(short*)((IntPtr)h + 332) = 15;
		*(short*)((IntPtr)h + 340) = 2;
		*(short*)((IntPtr)h + 346) = 20000;
		*(short*)((IntPtr)h + 348) = 25000;
		// Builds two tagged blocks inside h. The one at 624 holds 64 and 16, and the one at 688
		// holds 24, the caller's pointer n and the 16-bit value w.
		Mpeg2EncoderSettings* ptr2 = (Mpeg2EncoderSettings*)((IntPtr)h + 624);
		*(int*)ptr2 = 1347372099;
		*(int*)((IntPtr)h + 628) = 64;
		*(short*)((IntPtr)h + 646) = 16;
		Mpeg2EncoderSettings* ptr3 = (Mpeg2EncoderSettings*)((IntPtr)h + 688);
		*(int*)ptr3 = 1347637059;
		*(int*)((IntPtr)h + 692) = 24;
		*(int*)((IntPtr)h + 696) = (int)n;
		*(short*)((IntPtr)h + 704) = (short)w;
		// The slots at 712 and 716 point to the two blocks, and 392/396 publish that list with a
		// count of 2. The caller's n must stay valid for as long as h refers to it.
		Mpeg2EncoderSettings* ptr4 = (Mpeg2EncoderSettings*)((IntPtr)h + 712);
		*(int*)ptr4 = (int)ptr2;
		*(int*)((IntPtr)h + 716) = (int)ptr3;
		*(int*)((IntPtr)h + 392) = (int)ptr4;
		*(short*)((IntPtr)h + 396) = 2;
	}

	internal static ulong ReferenceTimeToPts(long h)
	{
		double num = h;
		double num2 = num;
		ulong result;
		// -10,000,000 is a sentinel mapped to ulong.MaxValue, which PtsToReferenceTime maps back.
		if (-1e+007 == num2)
		{
			result = ulong.MaxValue;
		}
		else
		{
			// Converts to seconds (h / 1e7) and multiplies by 90000; for example, 10,000,000 gives
			// 90000 and 5,000,000 gives 45000.
			result = (ulong)((long)(ulong)(num2 / 1e+007 * 90000.0));
		}
		return result;
	}

	internal static long PtsToReferenceTime(ulong h)
	{
		// The inverse mapping: 90000 gives 10,000,000, and the MaxValue sentinel returns
		// -10,000,000.
		if (ulong.MaxValue != h)
		{
			return (long)((double)h / 90000.0 * 1e+007);
		}
		return -10000000L;
	}

	internal static unsafe int crh(uc* h, uc.ud* n)
	{
		return -2147467263;
	}

	internal static unsafe int GetNextFrameTimes(FrameClock* h, long* n, long* w)
	{
		// Null outputs give -2147467261. A zero rate at offset 0 gives -2147467259 without
		// advancing the counter.
		if (n != null && w != null)
		{
			if (*(double*)h == 0.0)
			{
				return -2147467259;
			}
			*(int*)((IntPtr)h + 8) += 1;
			// The counter at 8 is incremented first, so the first call covers frame 0: start =
			// (count - 1) / rate * 1e7 and stop = start + 1e7 / rate. At rate 25 the first call
			// gives 0 and 400000, and the second gives 400000 and 800000.
			int num = *(int*)((IntPtr)h + 8);
			*n = (long)((double)(num - 1) * (1.0 / *(double*)h) * 1e+007);
			*w = (long)(1.0 / *(double*)h * 1e+007 + (double)(*n));
			return 0;
		}
		return -2147467261;
	}

	internal static unsafe void crh(sk* h)
	{
		FreeMemory(*(int*)h);
	}

	internal static unsafe void Destroy(st* h)
	{
		Destroy((du*)h);
	}

	internal static unsafe sc crh(ti* h, si* n)
	{
		// crj receives the address 156 bytes before h; its result is dropped and 0 is returned.
		crj((ti*)((IntPtr)h - 156), n);
		return (sc)0;
	}

	internal static unsafe int SetFrameSize(ti* h, FrameInfo* n, ushort w, ushort x)
	{
		if (n == null)
		{
			return -2147467261;
		}
		// A zero width or height keeps the existing values. A nonzero width is written to 36 and
		// 44, and a nonzero height to 38 and 46.
		if (x != 0)
		{
			*(ushort*)((IntPtr)n + 38) = x;
			*(ushort*)((IntPtr)n + 46) = x;
		}
		if (w != 0)
		{
			*(ushort*)((IntPtr)n + 36) = w;
			*(ushort*)((IntPtr)n + 44) = w;
		}
		*(short*)((IntPtr)n + 36) = (short)(*(ushort*)((IntPtr)n + 36) + 15 & 65520);
		// Only 36 and 38 are aligned, while 44 and 46 keep the raw values. Width rounds up to a
		// multiple of 16 (1000 becomes 1008). Height rounds to 16 when h's field at 314 is 1 and
		// to 32 otherwise, so 720 stays 720 or becomes 736, and 1080 becomes 1088 either way.
		if ((byte)(1 == *(ushort*)((IntPtr)h + 314) ? 1 : 0) != 0)
		{
			*(short*)((IntPtr)n + 38) = (short)(*(ushort*)((IntPtr)n + 38) + 15 & 65520);
		}
		else
		{
			*(short*)((IntPtr)n + 38) = (short)(*(ushort*)((IntPtr)n + 38) + 31 & 65504);
		}
		return 0;
	}

	internal static unsafe int crh(ti* h, uint* n)
	{
		if (n == null)
		{
			return -2147467261;
		}
		bool flag = false;
		// Compares the 68 bytes at 288 with the 68 at 356. Any difference stores 1 at 448 and
		// reports 1024; identical bytes store 0 and report 256.
		for (int i = 0; i < 68; i++)
		{
			if (*(byte*)((IntPtr)h + 288 + i) != *(byte*)((IntPtr)h + 356 + i))
			{
				flag = true;
				break;
			}
		}
		int n2 = (flag ? 1 : 0);
		*(int*)((IntPtr)h + 448) = n2;
		*(int*)n = ((n2 == 0) ? 256 : 1024);
		return 0;
	}

	internal static unsafe int crh(ti* h, void** n)
	{
		if (n == null)
		{
			return -2147467261;
		}
		*(int*)n = *(int*)((IntPtr)h + 440) + 428;
		return 0;
	}

	internal static unsafe void Destroy(dt* h)
	{
		Destroy((il*)h);
	}

	internal static unsafe int crh(tg* h, uint n, cx* w)
	{
		// Only index 0 is accepted, and other indexes fail before w is checked; index 0 yields 0.
		if (n != 0)
		{
			return -2147467259;
		}
		if (!(w != null))
		{
			return -2147467261;
		}
		*(int*)w = 0;
		return 0;
	}

	internal static unsafe int crh(tg* h, cx n)
	{
		// Only value 0 is accepted, after which the int at 4 is set to 1.
		if ((int)n != 0)
		{
			return -2147467259;
		}
		*(int*)((IntPtr)h + 4) = 1;
		return 0;
	}

	internal static unsafe abz* crh(abz* h)
	{
		*(int*)h = 0;
		return h;
	}

	internal static unsafe ic** crh(acc* h)
	{
		return (ic**)h;
	}

	/// <summary>
	/// Returns the pointer stored in the first 4 bytes of h, whereas crh(acc*) returns h itself.
	/// </summary>
	internal static unsafe acd* dbu(acc* h)
	{
		return (acd*)(*(int*)h);
	}

	internal static unsafe sc ConvertFrameRate(double h, uint* n, uint* w)
	{
		if (n == null)
		{
			return (sc)(-2);
		}
		if (w == null)
		{
			return (sc)(-2);
		}
		// A whole rate within 0.0001 becomes rate/1; for example, 25.0 gives 25/1.
		uint num = (uint)(h + 0.5);
		if (Math.Abs((double)num - h) < 0.0001)
		{
			*(int*)n = (int)num;
			*(int*)w = 1;
			return (sc)0;
		}
		// Otherwise a rate near N*1000/1001 is matched within 10 on the scaled value. For example,
		// 29.97 * 1.001 + 0.5 truncates to 30, and 30000 against 29999.97 passes, giving
		// 30000/1001.
		num = (uint)(h * 1.001 + 0.5);
		uint num2 = num * 1000;
		if (Math.Abs((double)num2 - h * 1001.0) < 10.0)
		{
			*(int*)n = (int)num2;
			*(int*)w = 1001;
			return (sc)0;
		}
		*n = (uint)(h * 10000.0 + 0.5);
		*(int*)w = 10000;
		return (sc)0;
	}

	internal static uint GetGCD(uint h, uint n)
	{
		// A zero argument returns the other one, so GCD(0, 0) is 0.
		if (0 == h)
		{
			return n;
		}
		if (0 == n)
		{
			return h;
		}
		uint num2;
		uint num3;
		if (h >= n)
		{
			num2 = h;
			num3 = n;
		}
		else
		{
			num2 = n;
			num3 = h;
		}
		// Euclid's remainder loop on the larger and smaller value; for example, 48 and 18 go 12,
		// 6, 0 and return 6.
		uint num4 = num2 % num3;
		if (0 != num4)
		{
			do
			{
				num2 = num3;
				num3 = num4;
				num4 = num2 % num3;
			}
			while (0 != num4);
		}
		return num3;
	}

	internal static unsafe sc Init(SysMemFrameAllocator* h, AllocatorParams* n)
	{
		// Only a null parameter block is accepted, and any other value gives -8.
		if (n != null)
		{
			return (sc)(-8);
		}
		// The buffer allocator at 200 is created once and later calls return 0 unchanged. A failed
		// allocation stores 0 and returns -4, and byte 204 is set only on success.
		if (*(int*)((IntPtr)h + 200) == 0)
		{
			SysMemBufferAllocator* ptr = (SysMemBufferAllocator*)AllocateMemory(40u);
			SysMemBufferAllocator* ptr2;
			bool flag = false;
			try
			{
				if (ptr != null)
				{
					ptr2 = Construct(ptr);
					flag = true;
				}
				else
				{
					ptr2 = null;
					flag = true;
				}
			}
			finally
			{
				// If Construct throws, the raw 40 bytes are freed before the exception continues.
				if (!flag)
				{
					FreeMemory(ptr);
				}
			}
			*(int*)((IntPtr)h + 200) = (int)ptr2;
			if (ptr2 == null)
			{
				return (sc)(-4);
			}
			*(sbyte*)((IntPtr)h + 204) = 1;
		}
		return (sc)0;
	}

	internal static unsafe sc GetFrameHandle(SysMemFrameAllocator* h, void* n, void** w)
	{
		// Always returns -3 without reading its arguments.
		return (sc)(-3);
	}

	internal static unsafe sc CheckRequestType(SysMemFrameAllocator* h, FrameAllocRequest* n)
	{
		sc result;
		if (!((IntPtr)0 != (IntPtr)n))
		{
			result = (sc)(-2);
		}
		else
		{
			ushort num = *(ushort*)((IntPtr)n + 84);
			if ((ushort)(num & 3840) == 0)
			{
				result = (sc)(-3);
			}
			else
			{
				int n2;
				// Besides the 3840 mask test of the base overload, bit 0x40 must also be set; for
				// example, 0x0140 passes and 0x0100 gives -3.
				if ((ushort)(num & 0x40) == 0)
				{
					n2 = -3;
				}
				else
				{
					n2 = 0;
				}
				result = (sc)n2;
			}
		}
		return result;
	}

	internal static unsafe sc AllocBuffer(SysMemBufferAllocator* h, uint n, ushort w, void** x)
	{
		if (x != null)
		{
			// Only types with bit 0x40 are served, and others get -3; a null x gives -2.
			if (0 != (ushort)(w & 0x40))
			{
				// Allocates n + 32 zeroed bytes, with the tag at 0, the size n at 4 and the type w
				// at 8 in a 32-byte header; for example, n = 1000 allocates 1032. x receives the
				// header address, not the payload.
				byte* ptr = (byte*)AllocateZeroed(n + 32, 1u);
				if (ptr != null)
				{
					*(int*)ptr = 1179014466;
					*(ushort*)((IntPtr)ptr + 8) = w;
					*(int*)((IntPtr)ptr + 4) = (int)n;
					*(int*)x = (int)ptr;
					return (sc)0;
				}
				return (sc)(-4);
			}
			return (sc)(-3);
		}
		return (sc)(-2);
	}

	internal static unsafe sc LockBuffer(SysMemBufferAllocator* h, void* n, byte** w)
	{
		if (w == null)
		{
			return (sc)(-2);
		}
		if (n == null)
		{
			return (sc)(-6);
		}
		// The tag that AllocBuffer wrote marks a valid buffer. The locked pointer is the payload,
		// 32 bytes past the header.
		if (1179014466 != *(int*)n)
		{
			return (sc)(-6);
		}
		*(int*)w = (int)((IntPtr)n + 32);
		return (sc)0;
	}

	internal static unsafe sc UnlockBuffer(SysMemBufferAllocator* h, void* n)
	{
		// Unlock only checks the tag and changes nothing.
		if (n == null || 1179014466 != *(int*)n)
		{
			return (sc)(-6);
		}
		return (sc)0;
	}

	internal static unsafe sc FreeBuffer(SysMemBufferAllocator* h, void* n)
	{
		if (n == null || 1179014466 != *(int*)n)
		{
			return (sc)(-6);
		}
		// Frees the whole block from the header start, so the payload pointer from LockBuffer must
		// not be passed here.
		FreeMemory(n);
		return (sc)0;
	}
}
