namespace melvimex
{
	/// <summary>
	/// Samples taken from the audio ring: sampleCount frames of channels values each, held as
	/// full-scale 32-bit values at samples.
	/// </summary>
	public unsafe class AudioPacket
	{
		public int frequency;
		public int channels;
		public int sampleCount;
		public int* samples;

		public AudioPacket(int frequency, int channels)
		{
			this.frequency = frequency;
			this.channels = channels;
		}

		public int dataCount
		{
			get { return sampleCount * channels; }
		}

		/// <summary>
		/// Writes up to count values to destAddress, each cut down to its top `bits` bits, as far
		/// as spaceBytes and the packet's data reach; returns how many it wrote.
		/// </summary>
		public int soundData(int destAddress, int spaceBytes, int count, int bits)
		{
			int width = bits / 8;
			int total = System.Math.Min(System.Math.Min(count, dataCount), spaceBytes / width);
			byte* destination = (byte*)destAddress;
			for (int index = 0; index < total; index++)
			{
				int value = samples[index] >> (32 - bits);
				for (int b = 0; b < width; b++)
				{
					*destination++ = (byte)(value >> (b * 8));
				}
			}
			return total;
		}
	}
}
