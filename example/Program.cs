/*
 * Exercises an audio ring: it pushes silence, pops one packet and prints the packet's format and
 * first sample, then clears the ring, printing the ring's counters after each step.
 */
using System;
using melvimex;

// Fills an audio ring with silence, takes a packet out of it and empties it again.
internal static class Program
{
	private static unsafe void Main()
	{
		// The using block disposes the ring when it ends, even if a call inside throws.
		using (var ring = new AudioDequeManaged(4800, 48000, 2))
		{
			ring.pushBackSilence(1920);
			Console.WriteLine("after pushBackSilence(1920): count {0}, size {1}, empty {2}, total {3}", ring.getCount(), ring.getSize(), ring.getEmptyCount(), ring.getTotalCount());
			AudioPacket packet = ring.popAudioPacket(960);
			Console.WriteLine("popAudioPacket(960): {0} frames of {1} channels at {2} Hz, first sample {3}", packet.sampleCount, packet.channels, packet.frequency, packet.samples[0]);
			Console.WriteLine("after the pop: count {0}, total {1}", ring.getCount(), ring.getTotalCount());
			ring.clear();
			Console.WriteLine("after clear: count {0}, total {1}", ring.getCount(), ring.getTotalCount());
		}
	}
}
