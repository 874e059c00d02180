/*
 * Low-level helpers for a native media pipeline that reach into raw structures by byte offset and
 * store pointers and handles as 32-bit ints, so these layouts assume a 32-bit process. Two
 * timestamp routines turn a wrapping frame counter into start and stop times. They keep the last
 * frame and the accumulated wrap count in the shared state between calls, so they must be called
 * once per frame, in order. The other helpers cover encoder status checks, audio capture
 * buffering, pin, allocator and writer lifetime, vector and tree primitives, section filtering for
 * two table parsers, and bounded wide-string copy and formatting.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Computes start and stop times for a frame whose cadence follows a repeating pattern of
	/// per-frame durations. The state holds the last frame at offset 8, accumulated wraps at 12,
	/// start at 16 and stop at 20. Options byte 0 resets, byte 1 selects closed indexing, and bytes
	/// 2 and 3 choose which of start and stop are written.
	/// </summary>
	internal unsafe static void ComputeFieldTimes(TimeStampState* state, TimeStampState.Options* options, uint frame, uint wrapBits, uint patternLength, FieldPattern* durations, int offset, TimeBase* timeBase, int extra)
	{
		int wraps;
		// On reset the wrap count and the first time-base value are both cleared, so later calls
		// count from zero.
		if (*(byte*)options != 0)
		{
			wraps = 0;
			*(int*)timeBase = 0;
		}
		else if ((uint)*(int*)((byte*)state + 8L) > frame)
		{
			wraps = (1 << (int)wrapBits + 4) + *(int*)((byte*)state + 12L);
		}
		else
		{
			wraps = *(int*)((byte*)state + 12L);
		}
		uint index = 0U;
		// With an empty pattern the index stays 0, so the division by patternLength below is never
		// reached.
		if (0U != patternLength)
		{
			index = (uint)wraps + frame;
		}
		byte closed = *((byte*)options + 1);
		// Without closed indexing the index counts from 0 instead of 1, so it is reduced by one.
		// It is floored at 0.
		if (closed == 0 && index > 0U)
		{
			index -= 1U;
		}
		int evenSum = 0;
		int oddSum = 0;
		int tail = 0;
		uint position = 0U;
		// Sums the whole pattern two entries at a time, even slots and odd slots separately,
		// leaving the last entry of an odd-length pattern in tail. For the pattern {2,3,4},
		// evenSum is 2, oddSum is 3 and tail is 4, so one full cycle lasts 9.
		if ((int)patternLength >= 2)
		{
			uint last = patternLength - 1U;
			do
			{
				evenSum = *(int*)((byte*)durations + position * 4U) + evenSum;
				oddSum = *(int*)((byte*)durations + position * 4U + 4U) + oddSum;
				position += 2U;
			}
			while (position < last);
		}
		if (position < patternLength)
		{
			tail = *(int*)((byte*)durations + position * 4U);
		}
		int time = 0;
		if (0U < index)
		{
			int partEven = 0;
			int partOdd = 0;
			// The time is whole cycles times the cycle length plus the durations of entries 0
			// through the remainder, inclusive. With pattern {2,3} and index 5: (5-1)/2 = 2 cycles
			// of 5 gives 10, remainder 0 adds 2, so time is 12.
			time = (int)((index - 1U) / patternLength) * (evenSum + oddSum + tail);
			int remainder = (int)((index - 1U) % patternLength);
			int step = 0;
			// Because remainder comes from an unsigned modulo it is never negative, so this branch
			// always runs once index is above zero.
			if (0 <= remainder)
			{
				if (remainder + 1 >= 2)
				{
					int lastStep = remainder - 1;
					do
					{
						partEven = *(int*)((byte*)durations + step * 4) + partEven;
						partOdd = *(int*)((byte*)durations + step * 4 + 4) + partOdd;
						step += 2;
					}
					while (step <= lastStep);
				}
				if (step <= remainder)
				{
					time = *(int*)((byte*)durations + step * 4) + time;
				}
				time = partOdd + partEven + time;
			}
		}
		if (closed == 0)
		{
			// The caller's offset is added only without closed indexing.
			time = offset + time;
		}
		// With byte 2 clear, both times are written: start is time plus the first time-base value,
		// and stop is start plus the second time-base value plus extra. Otherwise byte 3 decides
		// between writing only the stop (start set to 0) and writing only the start (stop set to
		// 0).
		if (*((byte*)options + 2) == 0)
		{
			int start = time + *(int*)timeBase;
			*(int*)((byte*)state + 16L) = start;
			*(int*)((byte*)state + 20L) = *(int*)((byte*)timeBase + 4L) + start + extra;
		}
		else if (*((byte*)options + 3) != 0)
		{
			*(int*)((byte*)state + 16L) = 0;
			*(int*)((byte*)state + 20L) = *(int*)timeBase + time + extra;
		}
		else
		{
			*(int*)((byte*)state + 16L) = *(int*)timeBase + time;
			*(int*)((byte*)state + 20L) = 0;
		}
		*(int*)((byte*)state + 8L) = (int)frame;
		*(int*)((byte*)state + 12L) = wraps;
	}

	/// <summary>
	/// A simpler variant of ComputeFieldTimes where every frame has the same length and times count
	/// in half-frame steps. It uses the same state offsets, options bytes and wrap detection.
	/// </summary>
	internal unsafe static void ComputeFrameTimes(TimeStampState* state, TimeStampState.Options* options, uint frame, uint wrapBits)
	{
		uint time;
		int wraps;
		byte first = *(byte*)options;
		if (first != 0)
		{
			wraps = 0;
		}
		else if ((uint)*(int*)((byte*)state + 8L) > frame)
		{
			wraps = (1 << (int)wrapBits + 4) + *(int*)((byte*)state + 12L);
		}
		else
		{
			wraps = *(int*)((byte*)state + 12L);
		}
		// On reset the time is 0. Otherwise it is twice the unwrapped frame, minus one without
		// closed indexing. Frame 5 with no wraps gives 9, or 10 when closed. An unwrapped frame of
		// 0 without closed indexing underflows to uint.MaxValue, which is stored as -1.
		if (first != 0)
		{
			time = 0U;
		}
		else if (*((byte*)options + 1) == 0)
		{
			time = ((uint)wraps + frame) * 2U - 1U;
		}
		else
		{
			time = (uint)wraps + frame << 1;
		}
		// The same rules as ComputeFieldTimes decide the writes, except that start and stop get
		// the same value when byte 2 is clear.
		if (*((byte*)options + 2) == 0)
		{
			*(int*)((byte*)state + 20L) = (int)time;
			*(int*)((byte*)state + 16L) = (int)time;
		}
		else if (*((byte*)options + 3) != 0)
		{
			*(int*)((byte*)state + 16L) = 0;
			*(int*)((byte*)state + 20L) = (int)time;
		}
		else
		{
			*(int*)((byte*)state + 16L) = (int)time;
			*(int*)((byte*)state + 20L) = 0;
		}
		*(int*)((byte*)state + 8L) = (int)frame;
		*(int*)((byte*)state + 12L) = wraps;
	}

	/// <summary>
	/// Any negative status becomes a NormalError carrying the code. Zero and positive values pass
	/// silently. The two checks below apply the same rule with different message prefixes.
	/// </summary>
	internal static void CheckTypicalEncoderResult(int hr)
	{
		if (hr < 0)
		{
			throw new melvimex.NormalError(string.Format("TypicalDShowEncoder error: hr = {0}", hr));
		}
	}

	/// <summary>
	/// Clears the first int of the slot and returns the same pointer, so the call can be chained.
	/// </summary>
	internal unsafe static HandleSlot* ResetHandle(HandleSlot* slot)
	{
		*(int*)slot = 0;
		return slot;
	}

	internal unsafe static void Destroy(EncoderSession* session)
	{
		DestroySessionBase((EncoderSessionBase*)session);
	}

	internal static void CheckIntelEncoderResult(int hr)
	{
		if (hr < 0)
		{
			throw new melvimex.NormalError(string.Format("IntelMSDKEncoder error: hr = {0}", hr));
		}
	}

	/// <summary>
	/// Makes sure a fixed subfolder exists under the user's temp path and then passes the combined
	/// path to IOUtil.getUniqueFileName, returning its result. CreateDirectory also creates missing
	/// parent folders, and a race with another creator is harmless because it does not fail on an
	/// existing folder.
	/// </summary>
	internal static string CreateTempFilePath(string fileName)
	{
		string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "DravoNia");
		if (!System.IO.Directory.Exists(folder))
		{
			System.IO.Directory.CreateDirectory(folder);
		}
		return melvimex.IOUtil.getUniqueFileName(System.IO.Path.Combine(folder, fileName));
	}

	internal static void CheckMcbdEncoderResult(int hr)
	{
		if (hr < 0)
		{
			throw new melvimex.NormalError(string.Format("DShowMCBDEncoder error: hr = {0}", hr));
		}
	}

	/// <summary>
	/// Accepts any media type by returning 0 without inspecting it. SetOutputType below does the
	/// same.
	/// </summary>
	internal unsafe static int SetInputType(EncoderDevice* device, MediaType* mediaType)
	{
		return 0;
	}

	internal unsafe static int SetOutputType(EncoderDevice* device, MediaType* mediaType)
	{
		return 0;
	}

	/// <summary>
	/// The device handle lives at offset 380. It is closed only when nonzero and then zeroed, so
	/// repeated calls are harmless. The result is always 0.
	/// </summary>
	internal unsafe static int ReleaseDevice(EncoderDevice* device)
	{
		uint handle = (uint)*(int*)((byte*)device + 380L);
		if (handle != 0U)
		{
			CloseDevice(handle);
			*(int*)((byte*)device + 380L) = 0;
		}
		return 0;
	}

	/// <summary>
	/// Appends 16-bit samples from a packet into the capture buffer while holding the critical
	/// section at offset 268. The buffer pointer is at 324, the capacity in bytes at 328, the
	/// filled sample count at 344 and the time of the first buffered sample at 336. The event at
	/// 316 is signalled only when every requested sample fit. When no buffer is set, the packet is
	/// dropped.
	/// </summary>
	internal unsafe static void WriteAudio(AudioCapture* capture, melvimex.AudioPacket packet, int sampleCount, long time)
	{
		EnterCriticalSection((CriticalSection*)((byte*)capture + 268L));
		uint buffer = (uint)*(int*)((byte*)capture + 324L);
		if (buffer != 0U)
		{
			int filled = *(int*)((byte*)capture + 344L);
			// The timestamp is taken only for the first write into an empty buffer, so it marks
			// the start of the buffered audio rather than of this packet.
			if (filled == 0)
			{
				*(long*)((byte*)capture + 336L) = time;
			}
			// Each sample takes two bytes, so the filled count times 2 gives the byte offset. The
			// space passed on is the capacity minus that offset. For example, 100 filled samples
			// in a 1024-byte buffer leave 824 bytes.
			int offset = filled * 2;
			int written = packet.soundData(offset + (int)buffer, *(int*)((byte*)capture + 328L) - offset, sampleCount, 16);
			*(int*)((byte*)capture + 344L) = *(int*)((byte*)capture + 344L) + written;
			if (sampleCount <= written)
			{
				SetEvent(*(int*)((byte*)capture + 316L));
			}
		}
		LeaveCriticalSection((CriticalSection*)((byte*)capture + 268L));
	}

	/// <summary>
	/// Every query gets the same fixed negative status, so callers see a failure whatever they ask.
	/// The video overload below does the same.
	/// </summary>
	internal unsafe static int QueryProperty(AudioCapture* capture, PropertySet* properties, PropertyQuery query)
	{
		return -2147467263;
	}

	internal unsafe static int QueryProperty(VideoCapture* capture, PropertySet* properties, PropertyQuery query)
	{
		return -2147467263;
	}

	/// <summary>
	/// Releases the mutex at offset 320. If ReleaseMutex returns zero, the handle is closed and
	/// replaced by a new mutex, so later callers never wait on the old one. A failed close is only
	/// logged.
	/// </summary>
	internal unsafe static void CloseCaptureHandle(VideoCapture* capture)
	{
		if (0 == ReleaseMutex(*(int*)((byte*)capture + 320L)))
		{
			if (0 == CloseHandle(*(int*)((byte*)capture + 320L)))
			{
				melvimex.Debug.Print("close handle failed");
			}
			*(int*)((byte*)capture + 320L) = CreateMutex(0, 0, 0);
		}
	}

	/// <summary>
	/// Turns the int stored in the slot back into a GCHandle, frees it and zeroes the slot.
	/// Converting a zero IntPtr to a GCHandle throws, so calling this twice on one slot fails on
	/// the second call. The two overloads below work the same way.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void FreeHandle(ObjectHandle* handle)
	{
		IntPtr value = new IntPtr(*(int*)handle);
		GCHandle gcHandle = (GCHandle)value;
		gcHandle.Free();
		*(int*)handle = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeHandle(ByteArrayHandle* handle)
	{
		IntPtr value = new IntPtr(*(int*)handle);
		GCHandle gcHandle = (GCHandle)value;
		gcHandle.Free();
		*(int*)handle = 0;
	}

	/// <summary>
	/// Reads the byte array that a stored GCHandle points to without freeing the handle. The cast
	/// throws InvalidCastException if the target is not a byte[].
	/// </summary>
	internal unsafe static byte[] GetBytes(ByteArrayHandle* handle)
	{
		IntPtr value = new IntPtr(*(int*)handle);
		GCHandle gcHandle = (GCHandle)value;
		return (byte[])gcHandle.Target;
	}

	/// <summary>
	/// Clears the two ints and byte 8 but sets byte 9 to 1, so a fresh flags block starts with that
	/// one flag on.
	/// </summary>
	internal unsafe static BufferFlags* InitBufferFlags(BufferFlags* flags)
	{
		*(int*)flags = 0;
		*(int*)((byte*)flags + 4L) = 0;
		*(sbyte*)((byte*)flags + 8L) = 0;
		*(sbyte*)((byte*)flags + 9L) = 1;
		return flags;
	}

	internal unsafe static void Destroy(StreamSink* sink)
	{
		DestroyStreamSinkBase((StreamSinkBase*)sink);
	}

	/// <summary>
	/// The pin's allocator, stored at offset 152, is torn down and its memory freed before the slot
	/// is zeroed. Base pin destruction runs last, and its result is what this method returns.
	/// </summary>
	internal unsafe static int Destroy(OutputPin* pin)
	{
		uint allocator = (uint)*(int*)((byte*)pin + 152L);
		if (0U != allocator)
		{
			OutputPin.Allocator* ptr = (OutputPin.Allocator*)allocator;
			DestroyAllocator(ptr);
			FreeMemory((void*)ptr);
		}
		*(int*)((byte*)pin + 152L) = 0;
		return DestroyPinBase((PinBase*)pin);
	}

	/// <summary>
	/// Frees the held allocator if any. The holder itself is left unchanged.
	/// </summary>
	internal unsafe static void Destroy(AllocatorHolder* holder)
	{
		OutputPin.Allocator* ptr = (OutputPin.Allocator*)*(int*)holder;
		if (ptr != null)
		{
			DestroyAllocator(ptr);
			FreeMemory((void*)ptr);
		}
	}

	/// <summary>
	/// Takes ownership of the new allocator. The old one is destroyed only when it differs from the
	/// new one, so resetting to the current pointer keeps it alive. Passing null releases the
	/// current allocator.
	/// </summary>
	internal unsafe static void Reset(AllocatorHolder* holder, OutputPin.Allocator* allocator)
	{
		uint current = (uint)*(int*)holder;
		if ((int)allocator != (int)current)
		{
			OutputPin.Allocator* ptr = (OutputPin.Allocator*)current;
			if (ptr != null)
			{
				DestroyAllocator(ptr);
				FreeMemory((void*)ptr);
			}
		}
		*(int*)holder = (int)allocator;
	}

	/// <summary>
	/// Vector layout: the container tag is at offset 0, the allocator at 8, and first, last and
	/// capacity end at 12, 16 and 20. The begin iterator copies the tag and the first pointer after
	/// checking that first does not lie past last. The iterator is cleared first, so it is left
	/// empty if the check throws.
	/// </summary>
	internal unsafe static ShortVectorIterator* GetBegin(ShortVector* vector, ShortVectorIterator* iterator)
	{
		short* first = (short*)*(int*)((byte*)vector + 12L);
		*(int*)iterator = 0;
		if (!((uint)first <= (uint)*(int*)((byte*)vector + 16L)))
		{
			ThrowOutOfRange();
		}
		*(int*)iterator = *(int*)vector;
		*(int*)((byte*)iterator + 4L) = (int)first;
		return iterator;
	}

	/// <summary>
	/// The bounds check uses last minus first, which is a byte count and therefore also the element
	/// count for a byte vector. An index equal to the size throws.
	/// </summary>
	internal unsafe static byte* ElementAt(ByteVector* vector, uint index)
	{
		if (index >= (uint)(*(int*)((byte*)vector + 16L) - *(int*)((byte*)vector + 12L)))
		{
			ThrowOutOfRange();
		}
		return (byte*)(*(int*)((byte*)vector + 12L) + (int)index);
	}

	internal unsafe static void FreeBuffer(ShortBuffer* buffer)
	{
		FreeMemory(*(int*)buffer);
	}

	internal unsafe static void FreeBuffer(WideBuffer* buffer)
	{
		FreeMemory(*(int*)buffer);
	}

	internal unsafe static ShortVectorIterator* GetEnd(ShortVector* vector, ShortVectorIterator* iterator)
	{
		short* last = (short*)*(int*)((byte*)vector + 16L);
		*(int*)iterator = 0;
		if (!((uint)*(int*)((byte*)vector + 12L) <= (uint)last))
		{
			ThrowOutOfRange();
		}
		*(int*)iterator = *(int*)vector;
		*(int*)((byte*)iterator + 4L) = (int)last;
		return iterator;
	}

	/// <summary>
	/// Stores the value count times and returns the address just past the last written element. A
	/// count of 0 writes nothing and returns destination.
	/// </summary>
	internal unsafe static short* Fill(ShortVector* vector, short* destination, uint count, short* value)
	{
		uint remaining = count;
		short* ptr = destination;
		if (0U < count)
		{
			do
			{
				*ptr = *value;
				remaining -= 1U;
				ptr++;
			}
			while (remaining > 0U);
		}
		return (short*)((byte*)destination + count * 2U);
	}

	/// <summary>
	/// The count is ignored, because the whole block is released at once. The other Deallocate
	/// overloads follow the same rule.
	/// </summary>
	internal unsafe static void Deallocate(ShortAllocator* allocator, short* buffer, uint count)
	{
		FreeMemory((void*)buffer);
	}

	/// <summary>
	/// Starts by clearing all three pointers, so on a zero count the vector is empty and the result
	/// is false. Otherwise memory comes from the allocator at offset 8, with first and last at its
	/// start (size 0) and capacity end at memory plus count.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool Allocate(ByteVector* vector, uint count)
	{
		*(int*)((byte*)vector + 12L) = 0;
		*(int*)((byte*)vector + 16L) = 0;
		*(int*)((byte*)vector + 20L) = 0;
		if (count == 0U)
		{
			return false;
		}
		if (uint.MaxValue < count)
		{
			ThrowLengthError();
		}
		byte* memory = AllocateBytes((ByteAllocator*)((byte*)vector + 8L), count);
		*(int*)((byte*)vector + 12L) = (int)memory;
		*(int*)((byte*)vector + 16L) = (int)memory;
		*(int*)((byte*)vector + 20L) = (int)(memory + count);
		return true;
	}

	/// <summary>
	/// Frees the storage when there is any and clears all three pointers, leaving the vector valid
	/// and empty.
	/// </summary>
	internal unsafe static void Tidy(ByteVector* vector)
	{
		uint first = (uint)*(int*)((byte*)vector + 12L);
		if (first != 0U)
		{
			FreeMemory(first);
		}
		*(int*)((byte*)vector + 12L) = 0;
		*(int*)((byte*)vector + 16L) = 0;
		*(int*)((byte*)vector + 20L) = 0;
	}

	internal unsafe static void Deallocate(ByteAllocator* allocator, byte* buffer, uint count)
	{
		FreeMemory((void*)buffer);
	}

	/// <summary>
	/// Passes a default random-access tag so ReverseRange dispatches to its random-access form.
	/// </summary>
	internal unsafe static void Reverse(ByteVector* vector, byte* first, byte* last)
	{
		RandomAccessTag tag = default(RandomAccessTag);
		ReverseRange(vector, first, last, tag);
	}

	/// <summary>
	/// Copies a block of shorts and returns the destination end. The sizes given to MoveMemory are
	/// in bytes, so 3 elements move 6 bytes.
	/// </summary>
	internal unsafe static short* Copy(ShortVector* vector, short* first, short* last, short* destination)
	{
		uint count = (uint)(last - first);
		int bytes = (int)count * 2;
		byte* end = (byte*)destination + bytes;
		if (count > 0U)
		{
			MoveMemory(destination, (uint)bytes, first, (uint)bytes);
		}
		return (short*)end;
	}

	/// <summary>
	/// Places the copy so that it ends exactly at destinationEnd and returns where it begins. For 4
	/// shorts the start is 8 bytes before the end.
	/// </summary>
	internal unsafe static short* CopyBackward(short* first, short* last, short* destinationEnd)
	{
		int count = (int)(last - first);
		int bytes = count * 2;
		short* destination = (short*)((byte*)destinationEnd - bytes);
		if (count > 0)
		{
			MoveMemory(destination, (uint)bytes, first, (uint)bytes);
		}
		return destination;
	}

	internal unsafe static byte* Copy(byte* first, byte* last, byte* destination)
	{
		int count = (int)(last - first);
		byte* end = destination + count;
		if (count > 0)
		{
			MoveMemory(destination, (uint)count, first, (uint)count);
		}
		return end;
	}

	/// <summary>
	/// Swaps from both ends inward until the pointers meet. For [a,b,c]: last moves to c and a
	/// swaps with c; then first moves to b and last also reaches b, so the loop stops with c,b,a.
	/// An empty range does nothing.
	/// </summary>
	internal unsafe static void ReverseBytes(ByteVector* vector, byte* first, byte* last)
	{
		if (first != last)
		{
			do
			{
				last--;
				if (first == last)
				{
					break;
				}
				byte temp = *first;
				*first = *last;
				*last = temp;
				first++;
			}
			while (first != last);
		}
	}

	/// <summary>
	/// This and CopyRange below perform the same byte copy. Each returns destination plus the
	/// number of bytes copied.
	/// </summary>
	internal unsafe static byte* UninitializedCopy(ByteVector* vector, byte* first, byte* last, byte* destination)
	{
		uint count = (uint)(int)(last - first);
		byte* end = destination + (int)count;
		if (count > 0U)
		{
			MoveMemory(destination, count, first, count);
		}
		return end;
	}

	internal unsafe static byte* CopyRange(ByteVector* vector, byte* first, byte* last, byte* destination)
	{
		uint count = (uint)(int)(last - first);
		byte* end = destination + (int)count;
		if (count > 0U)
		{
			MoveMemory(destination, count, first, count);
		}
		return end;
	}

	/// <summary>
	/// Returns a pointer to the media type embedded at offset 52 of the pin, not a copy, so it
	/// lives only as long as the pin.
	/// </summary>
	internal unsafe static MediaType* GetMediaType(PinState* pin)
	{
		return (MediaType*)((byte*)pin + 52L);
	}

	internal unsafe static int Notify(InputPin* pin, PinEvent pinEvent, PinEventArgs* args)
	{
		return 0;
	}

	/// <summary>
	/// Remembers the field at offset 152 before the base connect. If that connect returns nonzero,
	/// the field is restored so a failed attempt leaves it as it was.
	/// </summary>
	internal unsafe static int Connect(InputPin* pin, PinConnection* connection)
	{
		uint saved = (uint)*(int*)((byte*)pin + 152L);
		int hr = ConnectPinBase((PinBase*)pin, connection);
		if (hr != 0)
		{
			*(int*)((byte*)pin + 152L) = (int)saved;
		}
		return hr;
	}

	internal unsafe static void Destroy(SampleQueue* queue)
	{
		DestroySampleQueueBase((SampleQueueBase*)queue);
	}

	internal unsafe static int GetInterface(SampleQueue* queue, UnknownInterface** result)
	{
		return QueryBaseInterface((UnknownBase*)queue, result);
	}

	/// <summary>
	/// The stream's interface part sits 4 bytes in, and its core 4 bytes further, so teardown
	/// starts 8 bytes into the object.
	/// </summary>
	internal unsafe static void Destroy(OutputStream* stream)
	{
		StreamInterface* streamInterface = (StreamInterface*)((byte*)stream + 4L);
		DestroyStreamCore((StreamCore*)((byte*)streamInterface + 4L));
	}

	internal unsafe static int Flush(OutputStream* stream)
	{
		return 0;
	}

	/// <summary>
	/// Reports 1 when the int at offset 28 is zero and 0 otherwise.
	/// </summary>
	internal unsafe static int IsIdle(OutputStream* stream)
	{
		int result;
		if (*(int*)((byte*)stream + 28L) == 0)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	internal unsafe static int SetName(OutputStream* stream, char* name)
	{
		return -2147467263;
	}

	internal unsafe static int GetInfo(OutputStream* stream, StreamInfo* info)
	{
		return -2147467263;
	}

	/// <summary>
	/// Allocates 112 bytes and constructs the writer in place. If the constructor throws,
	/// constructed stays false and the finally block frees the memory before the exception
	/// propagates. A failed allocation yields null.
	/// </summary>
	internal unsafe static StreamInterface* CreateFileWriter(StreamFactory* factory, int* result)
	{
		MuxFileWriter* writer;
		MuxFileWriter* memory = (MuxFileWriter*)AllocateMemory(112U);
		bool constructed = false;
		try
		{
			if (memory != null)
			{
				writer = ConstructMuxFileWriter(memory, factory, result);
			}
			else
			{
				writer = null;
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				FreeMemory((void*)memory);
			}
		}
		IntPtr ptr;
		// Callers receive the interface part 4 bytes into the writer rather than the object start.
		// Destroy below steps from the writer through the same offsets.
		if (writer != null)
		{
			ptr = (IntPtr)((byte*)writer + 4L);
		}
		else
		{
			ptr = IntPtr.Zero;
		}
		return (StreamInterface*)ptr;
	}

	internal unsafe static void Destroy(MuxFileWriter* writer)
	{
		StreamInterface* streamInterface = (StreamInterface*)((byte*)writer + 4L);
		DestroyStreamCore((StreamCore*)((byte*)streamInterface + 4L));
	}

	/// <summary>
	/// Finishing stops with 0 when the flush reports 0. The header, index and trailer are written,
	/// in that order, and the mux completed only when the fields at offsets 68, 72 and 88 are all
	/// nonzero. Otherwise the method returns 1 without writing them.
	/// </summary>
	internal unsafe static int Finish(MuxFileWriter* writer)
	{
		if (FlushMuxFile(writer) == 0)
		{
			return 0;
		}
		if (*(int*)((byte*)writer + 68L) != 0 && *(int*)((byte*)writer + 72L) != 0 && *(int*)((byte*)writer + 88L) != 0)
		{
			WriteMuxHeader(writer);
			WriteMuxIndex(writer);
			WriteMuxTrailer(writer);
			CompleteMux(writer);
		}
		return 1;
	}

	/// <summary>
	/// Accepts sizes from 1 through maxSize and returns a fixed negative status for anything else.
	/// </summary>
	internal unsafe static int ValidateDestination(char* destination, uint size, uint maxSize)
	{
		int result = 0;
		if (size == 0U || size > maxSize)
		{
			result = -2147024809;
		}
		return result;
	}

	/// <summary>
	/// Formats into a buffer of size chars, leaving one char for the terminator. size must be at
	/// least 1, because 0 would make max wrap to uint.MaxValue.
	/// </summary>
	internal unsafe static int FormatWorker(char* destination, uint size, uint* written, char* format, sbyte* args)
	{
		uint length;
		int result = 0;
		uint max = size - 1U;
		int count = FormatNative(destination, max, format, args);
		// When the output exactly fills the space (count equals max), the terminator is written in
		// the reserved last slot. A negative count, or one above max, means truncation: the buffer
		// is cut at max and a negative status is returned. In both cases written, when given,
		// receives the length without the terminator.
		if (count >= 0 && (uint)count <= max)
		{
			if (count == (int)max)
			{
				*(short*)((byte*)destination + max * 2U) = 0;
				length = max;
			}
			else
			{
				length = (uint)count;
			}
		}
		else
		{
			*(short*)((byte*)destination + max * 2U) = 0;
			length = max;
			result = -2147024774;
		}
		if (written != null)
		{
			*(int*)written = (int)length;
		}
		return result;
	}

	/// <summary>
	/// Copies the fields at offsets 0 to 24 and at 40. Bytes 28 to 39 are not copied and keep the
	/// target's values.
	/// </summary>
	internal unsafe static int Copy(ProgramTable* target, ProgramTable* source)
	{
		*(int*)target = *(int*)source;
		*(int*)((byte*)target + 4L) = *(int*)((byte*)source + 4L);
		*(int*)((byte*)target + 8L) = *(int*)((byte*)source + 8L);
		*(int*)((byte*)target + 12L) = *(int*)((byte*)source + 12L);
		*(int*)((byte*)target + 16L) = *(int*)((byte*)source + 16L);
		*(int*)((byte*)target + 20L) = *(int*)((byte*)source + 20L);
		*(int*)((byte*)target + 24L) = *(int*)((byte*)source + 24L);
		*(int*)((byte*)target + 40L) = *(int*)((byte*)source + 40L);
		// Copies count entries of 8 bytes, each read from source at 48 + 8i and 52 + 8i into
		// target at the same offsets. delta lets the first int be read at the source address
		// matching to, and the loop bound reads the count just copied into target.
		int count = *(int*)((byte*)source + 44L);
		*(int*)((byte*)target + 44L) = count;
		int index = 0;
		if (0 < count)
		{
			byte* from = (byte*)source + 52L;
			byte* to = (byte*)target + 48L;
			int delta = (int)((byte*)source - (byte*)target);
			do
			{
				*(int*)to = *(int*)(to + delta);
				*(int*)(to + 4) = *(int*)from;
				index++;
				to += 8;
				from += 8;
			}
			while (index < *(int*)((byte*)target + 44L));
		}
		return 1;
	}

	/// <summary>
	/// Same scheme as the ProgramTable copy, but with header fields through 48, a count at 52 and
	/// 12-byte entries starting at 56. Here too bytes 28 to 39 are left as they were.
	/// </summary>
	internal unsafe static int Copy(StreamTable* target, StreamTable* source)
	{
		*(int*)target = *(int*)source;
		*(int*)((byte*)target + 4L) = *(int*)((byte*)source + 4L);
		*(int*)((byte*)target + 8L) = *(int*)((byte*)source + 8L);
		*(int*)((byte*)target + 12L) = *(int*)((byte*)source + 12L);
		*(int*)((byte*)target + 16L) = *(int*)((byte*)source + 16L);
		*(int*)((byte*)target + 20L) = *(int*)((byte*)source + 20L);
		*(int*)((byte*)target + 24L) = *(int*)((byte*)source + 24L);
		*(int*)((byte*)target + 40L) = *(int*)((byte*)source + 40L);
		*(int*)((byte*)target + 44L) = *(int*)((byte*)source + 44L);
		*(int*)((byte*)target + 48L) = *(int*)((byte*)source + 48L);
		uint count = (uint)*(int*)((byte*)source + 52L);
		*(int*)((byte*)target + 52L) = (int)count;
		int index = 0;
		if (0 < (int)count)
		{
			byte* from = (byte*)source + 64L;
			byte* to = (byte*)target + 56L;
			int delta = (int)((byte*)source - (byte*)target);
			do
			{
				*(int*)to = *(int*)(to + delta);
				*(int*)(to + 4) = *(int*)(from - 4);
				*(int*)(to + 8) = *(int*)from;
				index++;
				from += 12;
				to += 12;
			}
			while (index < *(int*)((byte*)target + 52L));
		}
		return 1;
	}

	/// <summary>
	/// The block pointers start at offset 0, 4 bytes apart, with their count at 2000, which leaves
	/// room for 500 entries. The first failed free returns 0 at once, leaving earlier blocks
	/// already freed and the count unchanged.
	/// </summary>
	internal unsafe static int FreeBlocks(HeapBlockList* list)
	{
		int index = 0;
		if (0 < *(int*)((byte*)list + 2000L))
		{
			do
			{
				if (FreeHeapBlock(GetProcessHeapHandle(), 8U, *(int*)((byte*)list + index * 4)) == 0)
				{
					return 0;
				}
				index++;
			}
			while (index < *(int*)((byte*)list + 2000L));
		}
		return 1;
	}

	/// <summary>
	/// Same allocate-construct-or-free pattern as CreateFileWriter, over 168 bytes. This one
	/// returns the writer's own address.
	/// </summary>
	internal unsafe static StreamInterface* CreateMemoryWriter(StreamFactory* factory, int* result)
	{
		MuxMemoryWriter* memory = (MuxMemoryWriter*)AllocateMemory(168U);
		bool constructed = false;
		MuxMemoryWriter* writer;
		try
		{
			if (memory != null)
			{
				writer = ConstructMuxMemoryWriter(memory, factory, result);
			}
			else
			{
				writer = null;
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				FreeMemory((void*)memory);
			}
		}
		return (StreamInterface*)writer;
	}

	internal unsafe static int IsReady(MuxMemoryWriter* writer)
	{
		return 1;
	}

	/// <summary>
	/// Only index 0 has an interface, the pointer stored at offset 160. Any other index returns
	/// null.
	/// </summary>
	internal unsafe static UnknownBase* GetPinInterface(MuxMemoryWriter* writer, int index)
	{
		if (index != 0)
		{
			return null;
		}
		return (UnknownBase*)*(int*)((byte*)writer + 160L);
	}

	internal unsafe static void Destroy(ProgramFilter* filter)
	{
		DestroyFilterBase((FilterBase*)filter);
	}

	/// <summary>
	/// Returns 0 if the section number is already among the recorded numbers (list at 52, count at
	/// 48), and 1 if it has not been seen.
	/// </summary>
	internal unsafe static int IsSectionUnseen(PmtParser* parser, uint section)
	{
		int index = 0;
		int count = *(int*)((byte*)parser + 48L);
		if (0 < count)
		{
			int* entry = (int*)((byte*)parser + 52L);
			do
			{
				if (*entry == (int)section)
				{
					return 0;
				}
				index++;
				entry++;
			}
			while (index < count);
		}
		return 1;
	}

	/// <summary>
	/// Reads bytes 3 and 4 as a big-endian id. On a little-endian machine the ushort read as 0x3412
	/// from bytes 12 34 is swapped to 0x1234. Bit 0 of byte 5 must be set, or the section is
	/// skipped with 0. Bits 1 to 5 give a version: flags 0x0B give 5. Byte 6 is the section number.
	/// </summary>
	internal unsafe static int HandleSection(PmtParser* parser, byte* section, int length)
	{
		int result = 1;
		byte flags = *(section + 5);
		if ((byte)(flags & 1) == 0)
		{
			return 0;
		}
		ushort raw = *(ushort*)(section + 3);
		// A different id resets the parser before parsing. For the same id, an unseen section
		// number is parsed directly. A version that differs from the one at offset 4 triggers a
		// Refresh and then a parse. A repeated section with the same version returns 1 without
		// parsing.
		if (((raw & 255) << 8 | raw >> 8) != *(int*)parser)
		{
			if (CheckBuffer(*(int*)((byte*)parser + 12L)) == 0 || ResetParser(parser) == 0)
			{
				return 0;
			}
			result = ParseSection(parser, section, length);
		}
		else if (IsSectionUnseen(parser, (uint)*(section + 6)) != 0)
		{
			result = ParseSection(parser, section, length);
		}
		else if (*(int*)((byte*)parser + 4L) != (flags >> 1 & 31))
		{
			if (Refresh(parser) == 0)
			{
				return 0;
			}
			result = ParseSection(parser, section, length);
		}
		return result;
	}

	/// <summary>
	/// The pid array starts at offset 2052 and its count is at 4052.
	/// </summary>
	internal unsafe static int ContainsPid(PmtParser* parser, uint pid)
	{
		int index = 0;
		int count = *(int*)((byte*)parser + 4052L);
		if (0 < count)
		{
			int* entry = (int*)((byte*)parser + 2052L);
			do
			{
				if (*entry == (int)pid)
				{
					return 1;
				}
				index++;
				entry++;
			}
			while (index < count);
		}
		return 0;
	}

	internal unsafe static int Refresh(PmtParser* parser)
	{
		if (CheckBuffer(*(int*)((byte*)parser + 12L)) == 0)
		{
			return 0;
		}
		return ResetParser(parser);
	}

	/// <summary>
	/// Entries are 8 bytes, starting at 12, holding an id and then a version, with the count at 8.
	/// The method returns 0 only when the exact id and version pair is already present.
	/// </summary>
	internal unsafe static int IsNewVersion(PatParser* parser, uint id, uint version)
	{
		uint count = (uint)*(int*)((byte*)parser + 8L);
		if (count != 0U)
		{
			int index = 0;
			int total = (int)count;
			if (0 < total)
			{
				byte* entry = (byte*)parser + 16L;
				do
				{
					if ((int)id == *(int*)(entry - 4) && (int)version == *(int*)entry)
					{
						return 0;
					}
					index++;
					entry += 8;
				}
				while (index < total);
			}
		}
		return 1;
	}

	/// <summary>
	/// Returns 0 when the id appears in any entry, whatever its version.
	/// </summary>
	internal unsafe static int IsUnknownId(PatParser* parser, uint id)
	{
		uint count = (uint)*(int*)((byte*)parser + 8L);
		if (count != 0U)
		{
			int index = 0;
			int total = (int)count;
			if (0 < total)
			{
				byte* entry = (byte*)parser + 12L;
				do
				{
					if ((int)id == *(int*)entry)
					{
						return 0;
					}
					index++;
					entry += 8;
				}
				while (index < total);
			}
		}
		return 1;
	}

	/// <summary>
	/// Uses the same header reads as the other HandleSection. A section is parsed when its id is
	/// unknown or its id and version pair is new. Otherwise it is accepted with 1 and not parsed.
	/// </summary>
	internal unsafe static int HandleSection(PatParser* parser, byte* section, int length)
	{
		int result = 1;
		byte flags = *(section + 5);
		if ((byte)(flags & 1) == 0)
		{
			return 0;
		}
		ushort raw = *(ushort*)(section + 3);
		uint id = (raw & 255U) << 8 | (uint)raw >> 8;
		if (IsUnknownId(parser, id) != 0)
		{
			result = ParseSection(parser, section, length);
		}
		else if (IsNewVersion(parser, id, (uint)flags >> 1 & 31U) != 0)
		{
			result = ParseSection(parser, section, length);
		}
		return result;
	}

	/// <summary>
	/// Copies UTF-16 units until the source terminator or until size units are used. The
	/// destination is always terminated when size is valid. A size of 0 or above int.MaxValue
	/// returns a negative status and touches nothing.
	/// </summary>
	internal unsafe static int StringCopy(char* destination, uint size, char* source)
	{
		int check = 0;
		if (size == 0U || size > 2147483647U)
		{
			check = -2147024809;
		}
		int result = check;
		if (check >= 0)
		{
			uint remaining = size;
			char* ptr = destination;
			int status = 0;
			if (size != 0U)
			{
				// limit + remaining equals 2147483646 minus the units copied so far, so the copy
				// stops after that many units even if size would allow more. delta lets the source
				// be read at the same offset as ptr.
				uint limit = 2147483646U - size;
				int delta = (int)((byte*)source - (byte*)destination);
				do
				{
					if (limit + remaining == 0U)
					{
						break;
					}
					ushort value = *(ushort*)((byte*)ptr + delta);
					if (value == 0)
					{
						break;
					}
					*(ushort*)ptr = value;
					ptr++;
					remaining -= 1U;
				}
				while (remaining != 0U);
			}
			// Running out of room moves back one unit and overwrites it with the terminator. Size
			// 4 with source "abcdef" gives "abc" and a negative status, while "ab" gives "ab" and
			// 0.
			if (remaining == 0U)
			{
				ptr--;
				status = -2147024774;
			}
			*(short*)ptr = 0;
			result = status;
		}
		return result;
	}

	internal unsafe static void Destroy(TransportFilter* filter)
	{
		DestroyTransportFilterBase((TransportFilterBase*)filter);
	}

	internal unsafe static int IsReady(TransportFilter* filter)
	{
		return 1;
	}

	internal unsafe static void Destroy(RenderFilter* filter)
	{
		DestroyFilterBase((FilterBase*)filter);
	}

	internal unsafe static int CheckMediaType(RenderFilter* filter, MediaType* mediaType)
	{
		return 0;
	}

	internal unsafe static int Stop(RenderFilter* filter)
	{
		return StopFilterBase((FilterBase*)filter);
	}

	internal unsafe static int IsReady(RenderFilter* filter)
	{
		return 1;
	}

	/// <summary>
	/// A new segment clears the 64-bit value at offset 220 and ignores the given start, stop and
	/// rate.
	/// </summary>
	internal unsafe static int NewSegment(RenderFilter* filter, long start, long stop, double rate)
	{
		*(long*)((byte*)filter + 220L) = 0L;
		return 0;
	}

	/// <summary>
	/// Rejects a null name, and names longer than 260 chars, with fixed codes. It then stores a
	/// heap copy of the name at offset 68, which is where OpenFile finds it at offset 80 of the
	/// owner object 12 bytes earlier. The file is opened and closed again right away, and the open
	/// result is returned.
	/// </summary>
	internal unsafe static int SetFileName(FileSink* sink, char* fileName, MediaTypeInfo* mediaType)
	{
		if (fileName == null)
		{
			return -2147467261;
		}
		char* end = fileName;
		if (*(short*)fileName != 0)
		{
			do
			{
				end++;
			}
			while (*(short*)end != 0);
		}
		if (!((ulong)(end - fileName) <= 260UL))
		{
			return 206;
		}
		// The byte size doubles the char count including the terminator. It saturates at
		// uint.MaxValue when doubling would overflow.
		uint length = (uint)(GetStringLength(fileName) + 1);
		uint bytes;
		if (length <= 2147483647U)
		{
			bytes = length << 1;
		}
		else
		{
			bytes = uint.MaxValue;
		}
		void* buffer = AllocateMemory(bytes);
		*(int*)((byte*)sink + 68L) = (int)buffer;
		if (buffer == null)
		{
			return -2147024882;
		}
		StringCopy((char*)buffer, length, fileName);
		*(int*)((byte*)sink + 72L) = 0;
		FileSink* owner = (FileSink*)((byte*)sink - 12L);
		int result = OpenFile(owner);
		CloseFile(owner);
		return result;
	}

	/// <summary>
	/// The handle at offset 76 is -1 while closed. Any other value counts as open and returns 0 at
	/// once. A missing name returns a fixed code.
	/// </summary>
	internal unsafe static int OpenFile(FileSink* sink)
	{
		if (*(int*)((byte*)sink + 76L) != -1)
		{
			return 0;
		}
		uint name = (uint)*(int*)((byte*)sink + 80L);
		if (name == 0U)
		{
			return 123;
		}
		void* handle = CreateFileNative(name, 1073741824U, 1U, 0, 2U, 0U, 0);
		*(int*)((byte*)sink + 76L) = (int)handle;
		// The failed handle is stored too, so the sink still reads as closed. An error that is
		// zero or negative as an int is returned as is. A positive one keeps its low 16 bits and
		// gets fixed high bits that make the result negative.
		if ((int)handle == -1)
		{
			uint error = GetLastErrorNative();
			uint result;
			if ((int)error <= 0)
			{
				result = error;
			}
			else
			{
				result = (error & 65535U) | 2147942400U;
			}
			return (int)result;
		}
		return 0;
	}

	internal unsafe static int OnStart(SinkClock* clock, uint state)
	{
		ResetSinkClock(clock);
		return 0;
	}

	internal unsafe static int OnStop(SinkClock* clock, uint state)
	{
		return 0;
	}

	/// <summary>
	/// Atomically decrements the count at offset 32 and returns the new value. The object is not
	/// freed here when the count reaches zero.
	/// </summary>
	internal unsafe static uint Release(SinkClock* clock)
	{
		return (uint)InterlockedDecrement((int*)((byte*)clock + 32L));
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeHandle(CallbackHandle* handle)
	{
		IntPtr value = new IntPtr(*(int*)handle);
		GCHandle gcHandle = (GCHandle)value;
		gcHandle.Free();
		*(int*)handle = 0;
	}

	internal unsafe static void FreeBuffer(PacketBuffer* buffer)
	{
		FreeMemory(*(int*)buffer);
	}

	internal unsafe static void Deallocate(PacketAllocator* allocator, Packet* packets, uint count)
	{
		FreeMemory((void*)packets);
	}

	/// <summary>
	/// Saturates to the byte range: -5 gives 0, 300 gives 255 and 128 stays 128.
	/// </summary>
	internal static byte ClampToByte(int value)
	{
		if (value < 0)
		{
			return 0;
		}
		if (255 < value)
		{
			return 255;
		}
		return (byte)value;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsEmpty(ByteVector* vector)
	{
		return *(int*)((byte*)vector + 16L) - *(int*)((byte*)vector + 12L) == 0;
	}

	/// <summary>
	/// Same bounds rule as ElementAt: valid indexes run from 0 to size minus 1.
	/// </summary>
	internal unsafe static byte* GetElement(ByteVector* vector, uint index)
	{
		if (index >= (uint)(*(int*)((byte*)vector + 16L) - *(int*)((byte*)vector + 12L)))
		{
			ThrowOutOfRange();
		}
		return (byte*)(*(int*)((byte*)vector + 12L) + (int)index);
	}

	internal unsafe static void FreeBuffer(DataBuffer* buffer)
	{
		FreeMemory(*(int*)buffer);
	}

	internal unsafe static ByteVectorIterator* GetBegin(ByteVector* vector, ByteVectorIterator* iterator)
	{
		byte* first = (byte*)*(int*)((byte*)vector + 12L);
		*(int*)iterator = 0;
		if (!((uint)first <= (uint)*(int*)((byte*)vector + 16L)))
		{
			ThrowOutOfRange();
		}
		*(int*)iterator = *(int*)vector;
		*(int*)((byte*)iterator + 4L) = (int)first;
		return iterator;
	}

	internal unsafe static ByteVectorIterator* GetEnd(ByteVector* vector, ByteVectorIterator* iterator)
	{
		byte* last = (byte*)*(int*)((byte*)vector + 16L);
		*(int*)iterator = 0;
		if (!((uint)*(int*)((byte*)vector + 12L) <= (uint)last))
		{
			ThrowOutOfRange();
		}
		*(int*)iterator = *(int*)vector;
		*(int*)((byte*)iterator + 4L) = (int)last;
		return iterator;
	}

	internal unsafe static byte* Fill(ByteVector* vector, byte* destination, uint count, byte* value)
	{
		uint remaining = count;
		byte* ptr = destination;
		if (0U < count)
		{
			do
			{
				*ptr = *value;
				remaining -= 1U;
				ptr++;
			}
			while (remaining > 0U);
		}
		return destination + (int)count;
	}

	/// <summary>
	/// The node layout has the left child at 0, the parent at 4, the right child at 8, the value
	/// from 12, the color byte at 40 and the nil flag at 41. These accessors return field addresses
	/// so callers can assign links.
	/// </summary>
	internal unsafe static PacketMap.Node** LeftOf(PacketMap.Node* node)
	{
		return (PacketMap.Node**)node;
	}

	internal unsafe static PacketMap.Node** ParentOf(PacketMap.Node* node)
	{
		return (PacketMap.Node**)((byte*)node + 4L);
	}

	internal unsafe static PacketMap.Node** RightOf(PacketMap.Node* node)
	{
		return (PacketMap.Node**)((byte*)node + 8L);
	}

	internal unsafe static void Deallocate(NodeAllocator* allocator, PacketMap.Node* node, uint count)
	{
		FreeMemory((void*)node);
	}

	internal unsafe static sbyte* IsNil(PacketMap.Node* node)
	{
		return (sbyte*)((byte*)node + 41L);
	}

	/// <summary>
	/// The tree's head node is at offset 24, and the root is stored in the head's parent slot.
	/// </summary>
	internal unsafe static PacketMap.Node** RootOf(NodeTree* tree)
	{
		return (PacketMap.Node**)(*(int*)((byte*)tree + 24L) + 4);
	}

	/// <summary>
	/// Both iterators must belong to the same non-null container, or ThrowOutOfRange is called.
	/// They are equal when their node pointers at offset 4 match.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IteratorsEqual(NodeTree.Iterator* left, NodeTree.Iterator* right)
	{
		uint container = (uint)*(int*)left;
		if (container == 0U || (int)container != *(int*)right)
		{
			ThrowOutOfRange();
		}
		return *(int*)((byte*)left + 4L) == *(int*)((byte*)right + 4L);
	}

	internal unsafe static sbyte* ColorOf(PacketMap.Node* node)
	{
		return (sbyte*)((byte*)node + 40L);
	}

	/// <summary>
	/// Frees a subtree without recursing down left links. Each step recursively erases the right
	/// subtree, moves to the left child, destroys the current node's value and frees it. The walk
	/// stops at a nil node, so the sentinel is never freed and recursion depth follows only right
	/// links.
	/// </summary>
	internal unsafe static void EraseSubtree(NodeTree* tree, PacketMap.Node* node)
	{
		PacketMap.Node* next = node;
		if (*(sbyte*)((byte*)node + 41L) == 0)
		{
			do
			{
				EraseSubtree(tree, (PacketMap.Node*)*(int*)((byte*)next + 8L));
				next = (PacketMap.Node*)*(int*)next;
				DestroyNodeValue((NodeValue*)((byte*)node + 12L));
				FreeMemory((void*)node);
				node = next;
			}
			while (*(sbyte*)((byte*)next + 41L) == 0);
		}
	}

	/// <summary>
	/// Destroys only the stored value. The node's memory is released separately through Deallocate.
	/// </summary>
	internal unsafe static void DestroyNode(NodeAllocator* allocator, PacketMap.Node* node)
	{
		DestroyNodeValue((NodeValue*)((byte*)node + 12L));
	}

	/// <summary>
	/// On a tie the left pointer is returned.
	/// </summary>
	internal unsafe static int* MaxOf(int* left, int* right)
	{
		int* result;
		if (*left < *right)
		{
			result = right;
		}
		else
		{
			result = left;
		}
		return result;
	}

	/// <summary>
	/// On a tie, and whenever either value is NaN (the comparison is then false), the left pointer
	/// is returned.
	/// </summary>
	internal unsafe static double* MinOf(double* left, double* right)
	{
		double* result;
		if (*right < *left)
		{
			result = right;
		}
		else
		{
			result = left;
		}
		return result;
	}
}
