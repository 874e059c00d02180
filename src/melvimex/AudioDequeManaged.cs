/*
 * Wraps a native audio ring buffer held through a pointer, along with the frequency and channel
 * count fixed at construction. The constructor allocates and initializes the native deque. The
 * counter accessors read its fields directly. popAudioPacket builds a new AudioPacket, allocates
 * its sample storage, copies samples out and advances the read position. Dispose and Release both
 * call Dispose(bool) and suppress finalization.
 */
using System;
using System.Diagnostics;


namespace melvimex
{
	public partial class AudioDequeManaged : System.IDisposable
	{
		private unsafe AudioDeque* deque;
		private uint frequency;
		private uint channels;

		/// <summary>
		/// コンストラクタです。(マネージド版)
		/// </summary>
		public unsafe AudioDequeManaged(int max_count, uint freq, uint nchannels)
		{
			deque = (AudioDeque*)AudioDequeMethods.createAudioDeque(32);
			try	{
				if (deque != null) {
					deque = AudioDequeMethods.huge_AudioDeque_init(deque, max_count);
				} else {
					deque = null;
				}
			} catch {
				// If initialization throws, the allocation is freed before rethrowing, so no
				// half-built buffer is left behind.
				AudioDequeMethods.freeAudioDeque(deque);
				throw;
			}
			this.frequency = freq;
			this.channels = nchannels;
		}

		/// <summary>
		/// デストラクタです。
		/// </summary>
		private void Release()
		{
			Dispose(true);

			// ファイナライザの実行を抑制
			GC.SuppressFinalize(this);
		}

		public unsafe void pushBackSilence(int count)
		{
			AudioDequeMethods.huge_AudioDeque_pushBackSilence(deque, count);
		}

		public unsafe void clear()
		{
			AudioDeque* aq = deque;
			// The chained assignment zeroes all four counters but leaves the buffer contents and
			// bufferSize as they are.
			aq->nextReadPos = aq->inDataCount = aq->nextWritePos = aq->totalCount = 0;
		}

		public unsafe int getCount()
		{
			return deque->inDataCount;
		}

		public unsafe int getSize()
		{
			return deque->bufferSize;
		}

		public unsafe int getEmptyCount()
		{
			// Free space is capacity minus stored values: a size of 1024 with 300 stored gives
			// 724.
			return deque->bufferSize - deque->inDataCount;
		}

		public unsafe int getTotalCount()
		{
			return deque->totalCount;
		}

		public unsafe AudioPacket popAudioPacket(int data_count)
		{
			AudioPacket ap;
			AudioDeque* aq;
			byte enough;

			if (data_count <= deque->inDataCount)
				enough = 1;
			else
				enough = 0;
			Debug.Assert(enough != 0); // must be true
			ap = new AudioPacket((int)frequency, (int)channels);
			// sampleCount counts samples per channel, so 4800 values over 2 channels gives 2400.
			ap.sampleCount = (int)((uint)data_count / channels);

			try {
				uint dataCount = (uint)ap.dataCount;
				uint byteCount;

				// 1073741823 is uint.MaxValue / 4, so shifting by 2 (4 bytes per int) cannot
				// overflow; larger counts saturate to uint.MaxValue.
				if (dataCount <= 1073741823u)
					byteCount = dataCount << 2;
				else
					byteCount = uint.MaxValue;
				ap.samples = (int*)AudioDequeMethods.createAudioDeque(byteCount);
			} catch (Exception exception1) {
				throw new OutOfMemoryException("audio alloc", exception1);
			}

			int* samples = ap.samples;
			aq = deque;
			int copycount;
			copycount = data_count;

			int available;
			available = aq->inDataCount;

			// The copy is clamped to the stored count, because Debug.Assert does not run in
			// release builds.
			if (data_count > available)
				copycount = available;

			if (samples != null) {
				AudioDequeMethods.huge_AudioDeque_popData(aq, samples, copycount);
			}

			// The read position wraps modulo bufferSize: position 1000 plus 100 copied in a buffer
			// of 1024 gives 76.
			aq->nextReadPos = (aq->nextReadPos + copycount) % aq->bufferSize;
			aq->inDataCount -= copycount;

			return ap;
		}

		public void Dispose()
		{
			Dispose(true);

			// ファイナライザの実行を抑制
			GC.SuppressFinalize(this);
		}
	}
}
