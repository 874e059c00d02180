using System;
using System.Runtime.InteropServices;

namespace melvimex
{
	/// <summary>
	/// The native audio ring: storage address at 4, capacity 8, read index 12, write index 16,
	/// stored count 20, running push total 24, converter flag 28.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 32)]
	internal struct AudioDeque
	{
		[FieldOffset(8)] public int bufferSize;
		[FieldOffset(12)] public int nextReadPos;
		[FieldOffset(16)] public int nextWritePos;
		[FieldOffset(20)] public int inDataCount;
		[FieldOffset(24)] public int totalCount;
	}

	internal static unsafe class AudioDequeMethods
	{
		public static void* createAudioDeque(uint size)
		{
			return global::Module1.AllocateMemory(size);
		}

		public static void freeAudioDeque(AudioDeque* deque)
		{
			global::Module1.FreeMemory(deque);
		}

		/// <summary>
		/// Gives the ring maxCount 4-byte slots from the program's heap and empties it.
		/// </summary>
		public static AudioDeque* huge_AudioDeque_init(AudioDeque* deque, int maxCount)
		{
			void* storage = global::Module1.AllocateMemory((uint)maxCount <= 1073741823u ? (uint)maxCount << 2 : uint.MaxValue);
			if (storage == null)
			{
				throw new OutOfMemoryException("audio deque alloc");
			}
			*(int*)((byte*)deque + 4) = (int)storage;
			deque->bufferSize = maxCount;
			deque->nextReadPos = deque->nextWritePos = deque->inDataCount = deque->totalCount = 0;
			*((byte*)deque + 28) = 0;
			return deque;
		}

		public static void huge_AudioDeque_pushBackSilence(AudioDeque* deque, int count)
		{
			fixed (int* silence = new int[count])
			{
				global::Module1.PushBackAudioDeque(deque, silence, count, 4);
			}
		}

		public static void huge_AudioDeque_popData(AudioDeque* deque, int* destination, int count)
		{
			global::Module1.CopyFrontAudioDeque(deque, destination, count);
		}
	}

	public partial class AudioDequeManaged
	{
		/// <summary>
		/// Frees the storage and the ring once; a second call finds nothing to free.
		/// </summary>
		protected virtual unsafe void Dispose(bool disposing)
		{
			if (deque != null)
			{
				global::Module1.FreeMemory(*(int*)((byte*)deque + 4));
				AudioDequeMethods.freeAudioDeque(deque);
				deque = null;
			}
		}
	}
}
