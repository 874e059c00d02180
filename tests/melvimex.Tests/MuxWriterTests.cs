/*
 * Tests the mux file sink and writer on zeroed blocks read by offset. The sink interface sits 12
 * bytes into a 96-byte owner, which holds the file handle at 76 (−1 when closed) and a copy of the
 * name at 80. The writer interface sits 4 bytes into its object.
 */
using System.IO;
using Xunit;

public unsafe class MuxWriterTests
{
	static byte* NewSink()
	{
		byte* owner = (byte*)Module1.AllocateMemory(96);
		*(int*)(owner + 76) = -1;
		return owner;
	}

	static char* Name(string text)
	{
		// The terminating zero is the block's own trailing zero, since only the text characters
		// are copied.
		char* name = (char*)Module1.AllocateMemory((uint)(text.Length * 2 + 2));
		for (int i = 0; i < text.Length; i++)
		{
			name[i] = text[i];
		}
		return name;
	}

	[Fact]
	public void SetFileNameCreatesTheFileAndClosesIt()
	{
		string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		byte* owner = NewSink();
		// SetFileName creates the file, keeps its own copy of the name, and closes it again, so
		// the handle returns to −1.
		Assert.Equal(0, Module1.SetFileName((FileSink*)(owner + 12), Name(path), null));
		Assert.True(File.Exists(path));
		Assert.Equal(path, new string((char*)*(int*)(owner + 80)));
		Assert.Equal(-1, *(int*)(owner + 76));
		File.Delete(path);
	}

	[Fact]
	public void SetFileNameRefusesNullAndOverlongNames()
	{
		byte* owner = NewSink();
		Assert.Equal(-2147467261, Module1.SetFileName((FileSink*)(owner + 12), null, null));
		// A null name fails outright. A 261-character name returns 206 and stores no name.
		Assert.Equal(206, Module1.SetFileName((FileSink*)(owner + 12), Name(new string('a', 261)), null));
		Assert.Equal(0, *(int*)(owner + 80));
	}

	[Fact]
	public void OpenFileSkipsAnOpenSinkNeedsANameAndMapsWin32Errors()
	{
		byte* owner = NewSink();
		// With no name set, OpenFile returns 123. An existing handle such as 8 is left alone and
		// counts as success.
		Assert.Equal(123, Module1.OpenFile((FileSink*)owner));
		*(int*)(owner + 76) = 8;
		Assert.Equal(0, Module1.OpenFile((FileSink*)owner));
		Assert.Equal(8, *(int*)(owner + 76));

		string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "x.mp4");
		owner = NewSink();
		// The missing directory makes the create fail, and the Win32 error comes back as an
		// HRESULT while the handle stays −1.
		Assert.Equal(unchecked((int)0x80070003), Module1.SetFileName((FileSink*)(owner + 12), Name(path), null));
		Assert.Equal(-1, *(int*)(owner + 76));
	}

	[Fact]
	public void FileWriterInterfaceIs4BytesInAndFinishSucceeds()
	{
		int* result = (int*)Module1.AllocateMemory(4);
		byte* face = (byte*)Module1.CreateFileWriter(null, result);
		Assert.Equal(0, *result);
		// Finish and the free take the object start, 4 bytes before the interface pointer that was
		// returned.
		Assert.Equal(1, Module1.Finish((MuxFileWriter*)(face - 4)));
		Assert.True(NativeHeap.Free(face - 4));
	}
}
