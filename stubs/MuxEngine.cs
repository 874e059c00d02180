// Stand-in for the mux engine behind the stream factory (outside code that no package serves).
// The writers are constructed zeroed with S_OK, the flush succeeds, and header, index, trailer,
// completion and the stream core's destructor touch nothing the code reads back.
internal partial class Module1
{
	internal static unsafe MuxFileWriter* ConstructMuxFileWriter(MuxFileWriter* writer, StreamFactory* factory, int* result)
	{
		*writer = default(MuxFileWriter);
		*result = 0;
		return writer;
	}

	internal static unsafe MuxMemoryWriter* ConstructMuxMemoryWriter(MuxMemoryWriter* writer, StreamFactory* factory, int* result)
	{
		*writer = default(MuxMemoryWriter);
		*result = 0;
		return writer;
	}

	internal static unsafe void DestroyStreamCore(StreamCore* core)
	{
	}

	internal static unsafe int FlushMuxFile(MuxFileWriter* writer)
	{
		return 1;
	}

	internal static unsafe void WriteMuxHeader(MuxFileWriter* writer)
	{
	}

	internal static unsafe void WriteMuxIndex(MuxFileWriter* writer)
	{
	}

	internal static unsafe void WriteMuxTrailer(MuxFileWriter* writer)
	{
	}

	internal static unsafe void CompleteMux(MuxFileWriter* writer)
	{
	}
}
