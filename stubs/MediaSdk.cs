// Stand-in for the Intel Media SDK session, device and encoder calls. No SDK or GPU is on these
// machines: the calls touch nothing the code reads back and report success; CloseDevice closes
// the handle in the handle table of the Win32 stand-in.
internal partial class Module1
{
	internal static unsafe void DestroySessionBase(EncoderSessionBase* session)
	{
	}

	internal static void CloseDevice(uint handle)
	{
		CloseHandle((int)handle);
	}

	/// <summary>The system-memory buffer allocator's constructor.</summary>
	internal static unsafe SysMemBufferAllocator* Construct(SysMemBufferAllocator* allocator)
	{
		*allocator = default(SysMemBufferAllocator);
		return allocator;
	}

	internal static unsafe void crj(ti* encoder, si* n)
	{
	}

	internal static unsafe sc crj(int core, tm* n)
	{
		return (sc)0;
	}

	internal static unsafe void crh(int encoder, int* n)
	{
	}

	internal static unsafe void crh(tl* encoder)
	{
	}
}
