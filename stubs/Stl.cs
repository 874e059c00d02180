// Stand-in for the MSVC standard library code the native library was built with: the
// out_of_range and length_error throwers, std::string and std::wstring (the address of a
// NUL-terminated copy on the program's heap at 0, its length at 4), std::_Med3, and the
// vector insert, copy, destroy and buy helpers of the containers in the Module1 files.
using System;

internal partial class Module1
{
	private unsafe delegate bool ReferencePictureOrder(ReferencePicture* left, ReferencePicture* right);

	private unsafe delegate ReferencePicture* ReferencePictureRangeCopy(ReferencePicture* destination);

	/// <summary>std::out_of_range: a checked subscript or iterator failed. Never returns.</summary>
	internal static void ThrowOutOfRange()
	{
		throw new ArgumentOutOfRangeException(null, "invalid vector subscript or iterator");
	}

	/// <summary>std::length_error: a vector would grow too long. Never returns.</summary>
	internal static void ThrowLengthError()
	{
		throw new ArgumentException("vector too long");
	}

	/// <summary>Replaces the string's copy with count characters of charSize bytes from source.</summary>
	private static unsafe void AssignString(void* text, void* source, int count, int charSize)
	{
		byte* copy = (byte*)AllocateOrThrow((ulong)(count + 1) * (ulong)charSize);
		Buffer.MemoryCopy(source, copy, count * charSize, count * charSize);
		for (int index = 0; index < charSize; index++)
		{
			copy[count * charSize + index] = 0;
		}
		FreeMemory(*(int*)text);
		*(int*)text = (int)copy;
		*((int*)text + 1) = count;
	}

	/// <summary>std::string::clear with its storage freed.</summary>
	internal static unsafe void Tidy(ad* text)
	{
		FreeMemory(*(int*)text);
		*(int*)text = 0;
		*((int*)text + 1) = 0;
	}

	/// <summary>std::string::assign(const char*).</summary>
	internal static unsafe void Assign(ad* text, sbyte* source)
	{
		int count = 0;
		while (source[count] != 0)
		{
			count++;
		}
		AssignString(text, source, count, 1);
	}

	internal static unsafe void Tidy(cy* text)
	{
		Tidy((ad*)text);
	}

	/// <summary>std::wstring::~wstring.</summary>
	internal static unsafe void Destroy(cy* text)
	{
		Tidy(text);
	}

	/// <summary>std::wstring::assign(const wchar_t*).</summary>
	internal static unsafe void Assign(cy* text, char* source)
	{
		AssignString(text, source, (int)GetStringLength(source), 2);
	}

	private static readonly unsafe char* emptyText = (char*)AllocateOrThrow(2);

	/// <summary>std::wstring::c_str: never null.</summary>
	internal static unsafe char* GetCString(cy* text)
	{
		return *(int*)text == 0 ? emptyText : (char*)*(int*)text;
	}

	private static unsafe void Swap(ReferencePicture* left, ReferencePicture* right)
	{
		ReferencePicture value = *left;
		*left = *right;
		*right = value;
	}

	/// <summary>std::_Med3: orders first, mid and last in place by pred.</summary>
	private static unsafe void Med3(ReferencePicture* first, ReferencePicture* mid, ReferencePicture* last, ReferencePictureOrder pred)
	{
		if (pred(mid, first))
		{
			Swap(mid, first);
		}
		if (pred(last, mid))
		{
			Swap(last, mid);
			if (pred(mid, first))
			{
				Swap(mid, first);
			}
		}
	}

	internal static unsafe void crh(ReferencePicture* first, ReferencePicture* mid, ReferencePicture* last, FrameNumWrapOrder pred)
	{
		Med3(first, mid, last, (left, right) => { FrameNumWrapOrder order = pred; return Compare(&order, left, right); });
	}

	internal static unsafe void crh(ReferencePicture* first, ReferencePicture* mid, ReferencePicture* last, PicNumOrder pred)
	{
		Med3(first, mid, last, (left, right) => { PicNumOrder order = pred; return Compare(&order, left, right); });
	}

	internal static unsafe void crh(ReferencePicture* first, ReferencePicture* mid, ReferencePicture* last, LongTermPicNumOrder pred)
	{
		Med3(first, mid, last, (left, right) => { LongTermPicNumOrder order = pred; return Compare(&order, left, right); });
	}

	internal static unsafe void crh(ReferencePicture* first, ReferencePicture* mid, ReferencePicture* last, LongTermFrameIdxOrder pred)
	{
		Med3(first, mid, last, IsLongTermFrameIdxLess);
	}

	internal static unsafe void crh(ReferencePicture* first, ReferencePicture* mid, ReferencePicture* last, PicOrderCntOrder pred)
	{
		Med3(first, mid, last, (left, right) => GetPicOrderCnt(left) < GetPicOrderCnt(right));
	}

	/// <summary>The element at ring position position of the deque an iterator points into.</summary>
	private static unsafe ReferencePicture* DequeElement(ReferencePictureDequeIterator* iterator, int position)
	{
		byte* deque = (byte*)*(int*)*(int*)iterator;
		int block = position % *(int*)(deque + 20);
		return (ReferencePicture*)*(int*)(*(int*)(deque + 16) + block * 4);
	}

	/// <summary>
	/// vector&lt;ReferencePicture&gt;::_Insert of count elements before where: the tail moves up in place when
	/// the capacity holds them, otherwise the elements move to new storage; copy writes the new
	/// elements at the address it is given.
	/// </summary>
	private static unsafe void InsertRange(ReferencePictureVector* vector, pg where, uint count, ReferencePictureRangeCopy copy)
	{
		if (count == 0)
		{
			return;
		}
		ReferencePicture* begin = (ReferencePicture*)*(int*)((byte*)vector + 12);
		ReferencePicture* end = (ReferencePicture*)*(int*)((byte*)vector + 16);
		ReferencePicture* position = (ReferencePicture*)*(int*)((byte*)&where + 4);
		uint size = (uint)(end - begin);
		uint capacity = (uint)((ReferencePicture*)*(int*)((byte*)vector + 20) - begin);
		uint tail = (uint)(end - position) * 16;
		if (size + count <= capacity)
		{
			MoveMemory(position + count, tail, position, tail);
			copy(position);
			*(int*)((byte*)vector + 16) = (int)(end + count);
			return;
		}
		uint head = (uint)(position - begin) * 16;
		Allocate(vector, Math.Max(size + count, capacity + capacity / 2));
		ReferencePicture* fresh = (ReferencePicture*)*(int*)((byte*)vector + 12);
		MoveMemory(fresh, head, begin, head);
		ReferencePicture* after = copy((ReferencePicture*)((byte*)fresh + head));
		MoveMemory(after, tail, position, tail);
		*(int*)((byte*)vector + 16) = (int)(fresh + size + count);
		FreeMemory(begin);
	}

	internal static unsafe void Insert(ReferencePictureVector* vector, pg where, ReferencePictureDequeIterator first, ReferencePictureDequeIterator last, me tag)
	{
		ReferencePictureDequeIterator from = first, to = last;
		int count = *(int*)((byte*)&to + 4) - *(int*)((byte*)&from + 4);
		InsertRange(vector, where, (uint)count, destination => UninitializedCopy(first, last, destination, (ReferencePictureAllocator*)((byte*)vector + 8)));
	}

	internal static unsafe void Insert(ReferencePictureVector* vector, pg where, pa first, pa last, me tag)
	{
		pa from = first, to = last;
		uint count = (uint)((ReferencePicture*)*(int*)((byte*)&to + 4) - (ReferencePicture*)*(int*)((byte*)&from + 4));
		InsertRange(vector, where, count, destination => UninitializedCopy(first, last, destination, (ReferencePictureAllocator*)((byte*)vector + 8)));
	}

	/// <summary>std::_Uninitialized_copy from deque positions [first, last).</summary>
	internal static unsafe ReferencePicture* UninitializedCopy(ReferencePictureDequeIterator first, ReferencePictureDequeIterator last, ReferencePicture* destination, ReferencePictureAllocator* allocator)
	{
		for (int position = *(int*)((byte*)&first + 4); position != *(int*)((byte*)&last + 4); position++)
		{
			*destination++ = *DequeElement(&first, position);
		}
		return destination;
	}

	/// <summary>std::_Uninitialized_copy from vector elements [first, last).</summary>
	internal static unsafe ReferencePicture* UninitializedCopy(pa first, pa last, ReferencePicture* destination, ReferencePictureAllocator* allocator)
	{
		ReferencePicture* from = (ReferencePicture*)*(int*)((byte*)&first + 4);
		uint bytes = (uint)((byte*)*(int*)((byte*)&last + 4) - (byte*)from);
		MoveMemory(destination, bytes, from, bytes);
		return (ReferencePicture*)((byte*)destination + bytes);
	}

	internal static unsafe void ReverseRange(ByteVector* vector, byte* first, byte* last, RandomAccessTag tag)
	{
		ReverseBytes(vector, first, last);
	}

	/// <summary>vector&lt;DecRefPicMarking.Mmco&gt;::clear: the storage stays.</summary>
	internal static unsafe void Clear(MmcoVector* vector)
	{
		*(int*)((byte*)vector + 16) = *(int*)((byte*)vector + 12);
	}

	/// <summary>std::copy of the bytes [first, last) to destination; the end of the copy.</summary>
	private static unsafe int CopyBytes(long first, long last, long destination)
	{
		uint bytes = (uint)(last - first);
		MoveMemory((void*)destination, bytes, (void*)first, bytes);
		return (int)(destination + bytes);
	}

	internal static unsafe void Copy(int first, DecRefPicMarking.Mmco* last, int destination)
	{
		CopyBytes(first, (long)last, destination);
	}

	internal static unsafe int Copy(MmcoVector* vector, DecRefPicMarking.Mmco* first, int last, int destination)
	{
		return CopyBytes((long)first, last, destination);
	}

	internal static unsafe int Copy(MmcoVector* vector, int first, int last, int destination)
	{
		return CopyBytes(first, last, destination);
	}

	internal static void Copy(uint first, uint last, uint destination)
	{
		CopyBytes(first, last, destination);
	}

	internal static unsafe void Copy(int first, byte* last, uint destination)
	{
		CopyBytes(first, (long)last, destination);
	}

	internal static unsafe int Copy(uz* vector, byte* first, int last, int destination)
	{
		return CopyBytes((long)first, last, destination);
	}

	internal static unsafe int Copy(uz* vector, int first, int last, int destination)
	{
		return CopyBytes(first, last, destination);
	}

	/// <summary>std::_Destroy_range over uz byte buffers: each frees its storage.</summary>
	internal static unsafe void DestroyRange(uz* first, uz* last, aax* allocator, md tag)
	{
		for (; first != last; first++)
		{
			Tidy((ByteVector*)first);
		}
	}

	internal static unsafe void DestroyRange(uint first, int last, aax* allocator, md tag)
	{
		DestroyRange((uz*)first, (uz*)last, allocator, tag);
	}

	/// <summary>std::_Destroy_range over DecRefPicMarking records: each tidies its MmcoVector.</summary>
	internal static unsafe void DestroyRange(DecRefPicMarking* first, DecRefPicMarking* last, nm* allocator, md tag)
	{
		for (; first != last; first++)
		{
			Tidy((MmcoVector*)first);
		}
	}

	internal static unsafe void DestroyRange(uint first, int last, nm* allocator, md tag)
	{
		DestroyRange((DecRefPicMarking*)first, (DecRefPicMarking*)last, allocator, tag);
	}

	/// <summary>uz move assignment, done as the copy assignment.</summary>
	internal static unsafe uz* MoveAssign(uz* destination, uz* source)
	{
		return Assign(destination, source);
	}

	/// <summary>uz::clear: the storage stays.</summary>
	internal static unsafe void Clear(uz* vector)
	{
		*(int*)((byte*)vector + 16) = *(int*)((byte*)vector + 12);
	}

	/// <summary>uz::_Buy: the byte buffer has the same layout as ByteVector.</summary>
	internal static unsafe bool Allocate(uz* vector, uint count)
	{
		return Allocate((ByteVector*)vector, count);
	}

	/// <summary>allocator&lt;uz&gt;::construct: an empty uz at p, then a copy of value.</summary>
	internal static unsafe void Construct(uz* p, uz* value)
	{
		*p = default(uz);
		Assign(p, value);
	}
}
