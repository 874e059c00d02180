using melvimex;
using Xunit;

public unsafe class AudioRingTests
{
	[Fact]
	public void SilenceIsCountedAndPoppedAcrossTheWrap()
	{
		using (var ring = new AudioDequeManaged(8, 48000, 2))
		{
			ring.pushBackSilence(6);
			Assert.Equal(6, ring.getCount());
			Assert.Equal(8, ring.getSize());
			AudioPacket packet = ring.popAudioPacket(4);
			Assert.Equal(2, packet.sampleCount);
			Assert.Equal(0, packet.samples[3]);
		}
	}
}
