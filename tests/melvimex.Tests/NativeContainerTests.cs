/*
 * Checks the native container helpers, including byte and 64-bit vectors, backward copy, tree
 * erase, iterator checks, min, max and clamp. A vector is a 24-byte block with pointers to the
 * first element at 12, the end of the used part at 16 and the end of capacity at 20. The tests set
 * the used end by hand where a helper only writes elements.
 */
using System;
using Xunit;

public unsafe class NativeContainerTests
{
	private static bool IsHeld(void* block)
	{
		// A successful free means the block was still held, so each probe also frees it.
		return Module1.FreeHeapBlock(Module1.GetProcessHeapHandle(), 0, (int)block) != 0;
	}

	private static int Field(void* p, int offset)
	{
		return *(int*)((byte*)p + offset);
	}

	private static long[] Read<T>(void* p, int count) where T : unmanaged
	{
		long[] values = new long[count];
		for (int i = 0; i < count; i++)
		{
			// Elements are widened to long so one array comparison serves every element type.
			values[i] = Convert.ToInt64(((T*)p)[i]);
		}
		return values;
	}

	[Fact]
	public void ByteVectorIsFilledReversedReadAndTidied()
	{
		ByteVector* v = (ByteVector*)Module1.AllocateMemory(24);
		Assert.True(Module1.Allocate(v, 5));
		byte* begin = (byte*)Field(v, 12);
		byte one = 1, nine = 9;
		// Fill returns the position after what it wrote, but it does not move the used end, so the
		// test stores it at 16.
		byte* end = Module1.Fill(v, Module1.Fill(v, begin, 2, &one), 3, &nine);
		*(int*)((byte*)v + 16) = (int)end;
		Module1.Reverse(v, begin, end);
		Assert.Equal(new long[] { 9, 9, 9, 1, 1 }, Read<byte>(begin, 5));
		Assert.Equal(1, *Module1.ElementAt(v, 4));
		// Tidy frees the buffer and zeroes the pointers, after which the vector reports empty.
		Module1.Tidy(v);
		Assert.True(Module1.IsEmpty(v));
		Assert.Equal(0, Field(v, 20));
		Assert.False(IsHeld(begin));
	}

	[Fact]
	public void OutOfRangeAccessAndInconsistentVectorThrow()
	{
		ByteVector* v = (ByteVector*)Module1.AllocateMemory(24);
		Module1.Allocate(v, 4);
		*(int*)((byte*)v + 16) = Field(v, 12) + 4;
		// With four elements, index 4 is past the used end and throws.
		Assert.Throws<ArgumentOutOfRangeException>(() => Module1.ElementAt(v, 4));
		*(int*)((byte*)v + 16) = Field(v, 12) - 1;
		// A used end before the first element makes the vector inconsistent, and GetBegin throws.
		Assert.Throws<ArgumentOutOfRangeException>(() => Module1.GetBegin(v, (ByteVectorIterator*)Module1.AllocateMemory(8)));
	}

	[Fact]
	public void CopyBackwardHandlesOverlap()
	{
		short* p = (short*)Module1.AllocateMemory(14);
		for (short i = 0; i < 5; i++)
		{
			p[i] = (short)(i + 1);
		}
		// Copying five shorts to end at p + 7 runs from the back, so the overlap does not
		// overwrite unread values. The new start p + 2 is returned.
		Assert.Equal((long)(p + 2), (long)Module1.CopyBackward(p, p + 5, p + 7));
		Assert.Equal(new long[] { 1, 2, 1, 2, 3, 4, 5 }, Read<short>(p, 7));
	}

	private static MmcoVector* Longs(uint capacity, int count, long first)
	{
		MmcoVector* v = (MmcoVector*)Module1.AllocateMemory(24);
		Module1.Allocate(v, capacity);
		// Elements here are 8 bytes, so 3 elements span 24 bytes.
		long* begin = (long*)Field(v, 12);
		for (int i = 0; i < count; i++)
		{
			begin[i] = first + i;
		}
		*(int*)((byte*)v + 16) = (int)(begin + count);
		return v;
	}

	[Fact]
	public void NtAssignmentFitsTheUsedPartFitsTheCapacityOrReallocates()
	{
		// The existing buffer is reused when it can hold three elements, whether it is full or
		// mostly empty. With capacity 2 it is replaced by one of exactly 24 bytes.
		Assign(4, 4, true);
		Assign(4, 1, true);
		Assign(2, 1, false);
	}

	private static void Assign(uint capacity, int count, bool reused)
	{
		MmcoVector* source = Longs(3, 3, 10);
		MmcoVector* target = Longs(capacity, count, 0);
		int old = Field(target, 12);
		Assert.Equal((long)target, (long)Module1.Assign(target, source));
		Assert.True(!reused || Field(target, 12) == old);
		Assert.Equal(reused ? (int)capacity * 8 : 24, Field(target, 20) - Field(target, 12));
		Assert.Equal(24, Field(target, 16) - Field(target, 12));
		Assert.Equal(new long[] { 10, 11, 12 }, Read<long>((void*)Field(target, 12), 3));
	}

	[Fact]
	public void EraseSubtreeFreesEveryNodeButTheHead()
	{
		byte* head = (byte*)Module1.AllocateMemory(42);
		// The nonzero byte at 41 marks the head node. Child links at offsets 0 and 8 that point to
		// the head end the walk.
		head[41] = 1;
		byte*[] nodes = new byte*[3];
		for (int i = 0; i < 3; i++)
		{
			nodes[i] = (byte*)Module1.AllocateMemory(42);
			*(int*)nodes[i] = *(int*)(nodes[i] + 8) = (int)head;
		}
		*(int*)nodes[0] = (int)nodes[1];
		*(int*)(nodes[0] + 8) = (int)nodes[2];
		NodeTree* tree = (NodeTree*)Module1.AllocateMemory(28);
		*(int*)((byte*)tree + 24) = (int)head;
		Module1.EraseSubtree(tree, (PacketMap.Node*)nodes[0]);
		foreach (byte* node in nodes)
		{
			Assert.False(IsHeld(node));
		}
		// Every node of the subtree is freed, but the head stays allocated.
		Assert.True(IsHeld(head));
	}

	[Fact]
	public void IteratorsOfDifferentContainersThrow()
	{
		int* left = (int*)Module1.AllocateMemory(8), right = (int*)Module1.AllocateMemory(8);
		left[0] = right[0] = 100;
		left[1] = right[1] = 200;
		Assert.True(Module1.IteratorsEqual((NodeTree.Iterator*)left, (NodeTree.Iterator*)right));
		right[0] = 104;
		// Iterators whose first fields differ belong to different containers, and comparing them
		// throws instead of returning false.
		Assert.Throws<ArgumentOutOfRangeException>(() => Module1.IteratorsEqual((NodeTree.Iterator*)left, (NodeTree.Iterator*)right));
	}

	[Fact]
	public void MaxOfAndMinOfReturnTheLeftOnATie()
	{
		int a = 3, b = 3, c = 4;
		double x = 1.5, y = 1.5, z = 1.0;
		// On a tie both MaxOf and MinOf return the left pointer.
		Assert.True(Module1.MaxOf(&a, &b) == &a);
		Assert.True(Module1.MaxOf(&a, &c) == &c);
		Assert.True(Module1.MinOf(&x, &y) == &x);
		Assert.True(Module1.MinOf(&x, &z) == &z);
	}

	[Fact]
	public void ClampToByteClampsBothEnds()
	{
		Assert.Equal(0, Module1.ClampToByte(-5));
		Assert.Equal(0, Module1.ClampToByte(0));
		Assert.Equal(255, Module1.ClampToByte(255));
		Assert.Equal(255, Module1.ClampToByte(300));
	}
}
