// Stand-in for the C runtime and STL heap of the native library (operator new/delete, new[]/
// delete[], calloc/free and std::allocator<T>::allocate). Every block is mapped with mmap from
// libc at a low address hint, so that it lies below 2 GB and its address fits the 32-bit int
// slots the code keeps pointers in. Fresh mappings are zero-filled.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal static unsafe class NativeHeap
{
	private const long LowestHint = 0x10000000L;
	private const long Limit = 0x80000000L;
	private const int ProtReadWrite = 3;
	private const int MapPrivateAnonymous = 0x22;

	private static readonly Dictionary<long, long> blocks = new Dictionary<long, long>();
	private static long hint = LowestHint;

	[DllImport("libc")]
	private static extern IntPtr mmap(IntPtr address, UIntPtr length, int protection, int flags, int fd, IntPtr offset);

	[DllImport("libc")]
	private static extern int munmap(IntPtr address, UIntPtr length);

	/// <summary>
	/// A zero-filled block below 2 GB, or null when none can be had.
	/// </summary>
	internal static void* Allocate(uint size)
	{
		long length = Math.Max(1L, size);
		if (length >= Limit - LowestHint)
		{
			return null;
		}
		lock (blocks)
		{
			for (int pass = 0; pass < 2; pass++, hint = LowestHint)
			{
				for (; hint + length <= Limit; hint += 0x100000L)
				{
					long address = (long)mmap((IntPtr)hint, (UIntPtr)(ulong)length, ProtReadWrite, MapPrivateAnonymous, -1, IntPtr.Zero);
					if (address == -1L)
					{
						return null;
					}
					if (address + length <= Limit)
					{
						blocks[address] = length;
						hint = address + length;
						return (void*)address;
					}
					munmap((IntPtr)address, (UIntPtr)(ulong)length);
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Gives a block back; false for an address this heap did not hand out.
	/// </summary>
	internal static bool Free(void* block)
	{
		long length;
		lock (blocks)
		{
			if (!blocks.TryGetValue((long)block, out length))
			{
				return false;
			}
			blocks.Remove((long)block);
		}
		munmap((IntPtr)block, (UIntPtr)(ulong)length);
		return true;
	}
}

internal partial class Module1
{
	/// <summary>operator new: the block, or null.</summary>
	internal static unsafe void* AllocateMemory(uint size)
	{
		return NativeHeap.Allocate(size);
	}

	/// <summary>operator delete and free; null is allowed.</summary>
	internal static unsafe void FreeMemory(void* p)
	{
		NativeHeap.Free(p);
	}

	internal static unsafe void FreeMemory(int p)
	{
		FreeMemory((void*)p);
	}

	internal static unsafe void FreeMemory(uint p)
	{
		FreeMemory((void*)p);
	}

	/// <summary>operator delete[].</summary>
	internal static void FreeArray(uint p)
	{
		FreeMemory(p);
	}

	/// <summary>calloc: a zero-filled block of count * size bytes, or null.</summary>
	internal static unsafe void* AllocateZeroed(uint count, uint size)
	{
		ulong bytes = (ulong)count * size;
		return bytes > uint.MaxValue ? null : AllocateMemory((uint)bytes);
	}

	/// <summary>allocator&lt;T&gt;::allocate: throws when the heap has no block.</summary>
	private static unsafe void* AllocateOrThrow(ulong bytes)
	{
		void* block = bytes > uint.MaxValue ? null : AllocateMemory((uint)bytes);
		if (block == null)
		{
			throw new OutOfMemoryException("bad allocation");
		}
		return block;
	}

	internal static unsafe byte* AllocateBytes(ByteAllocator* allocator, uint count)
	{
		return (byte*)AllocateOrThrow(count);
	}

	internal static unsafe ReferencePicture* Allocate(ReferencePictureAllocator* allocator, uint count)
	{
		return (ReferencePicture*)AllocateOrThrow(count * 16UL);
	}

	internal static unsafe DecRefPicMarking.Mmco* Allocate(MmcoAllocator* allocator, uint count)
	{
		return (DecRefPicMarking.Mmco*)AllocateOrThrow(count * 8UL);
	}
}
