using System.IO;
using melvimex;
using Xunit;

// Module1.ayf is global: the classes that set it do not run in parallel.
[Collection("ayf")]
public unsafe class DecoderSetupTests
{
	static bool Setup(cy* source, bool? explicitValue, bool forceCpu, DXVAScheduleHelper helper)
	{
		return Module1.SetupManualFilter(null, null, null, source, (cy*)Module1.AllocateMemory(8), explicitValue, forceCpu, helper,
			false, false, false, false, out VideoStreamType video, out AudioStreamType audio);
	}

	static cy* Source(string path)
	{
		cy* source = (cy*)Module1.AllocateMemory(8);
		UnManagedString.String2wstring(source, path);
		return source;
	}

	// Decode mode None without an explicit value skips setup; DXVA is booked, fails and is
	// cleared before the CPU setup succeeds; the `by` flag keeps the helper free; kind 0 gives false.
	[Fact]
	public void ManualSetupFallsBackFromDxvaToCpu()
	{
		string path = Path.GetTempFileName();
		Module1.ayf = true;
		try
		{
			cy* source = Source(path);
			var helper = new DXVAScheduleHelper();
			IntegratedCodecManager.decodeMode = IntegratedCodecManager.DecodeMode.None;
			Assert.False(Setup(source, null, false, helper));
			Assert.True(helper.isAvailable());

			Assert.True(Setup(source, true, false, helper));
			Assert.True(helper.isAvailable());

			Assert.True(Setup(source, true, true, helper));
			Assert.True(helper.isAvailable());

			Assert.False(Setup(Source(path + ".missing"), true, false, helper));
			Assert.True(helper.isAvailable());
		}
		finally
		{
			Module1.ayf = false;
			File.Delete(path);
		}
	}
}
