/*
 * Covers conversion of managed text into native wide and narrow strings, CreateFilterResult
 * messages, a reference-counted BSTR holder, and bounded formatting and copying. Native strings
 * keep a pointer followed by a length, and all blocks come zeroed from AllocateMemory.
 */
using melvimex;
using Xunit;

public unsafe class NativeStringTests
{
	static char* Wide(string s)
	{
		// One spare character is left zero as the terminator.
		char* p = (char*)Module1.AllocateMemory((uint)(s.Length + 1) * 2);
		for (int i = 0; i < s.Length; i++)
			p[i] = s[i];
		return p;
	}

	[Fact]
	public void ManagedStringsAreCopiedIntoNativeStrings()
	{
		cy* w = (cy*)Module1.AllocateMemory(8);
		UnManagedString.String2wstring(w, "a longer text");
		// Assigning a shorter string after a longer one leaves exactly the new text, with length 3
		// in the second int.
		UnManagedString.String2wstring(w, "\u00fcn\u00ef");
		Assert.Equal("\u00fcn\u00ef", new string(Module1.GetCString(w)));
		Assert.Equal(3, ((int*)w)[1]);
		ad* a = (ad*)Module1.AllocateMemory(8);
		UnManagedString.String2string(a, "abc");
		Assert.Equal("abc", new string((sbyte*)*(int*)a));
		Assert.Equal(3, ((int*)a)[1]);
	}

	[Fact]
	public void EachCreateFilterResultCodeHasItsMessage()
	{
		int* result = (int*)Module1.AllocateMemory(16);
		// The result holds a code at 0, an HRESULT at 4 and a wide string at 8. Codes 1 to 4 each
		// format their own message, and code 5 has none.
		UnManagedString.String2wstring((cy*)(result + 2), "x.ax");
		result[1] = -5;
		string[] expected = { "CreateFilterResult.LoadLibraryError: x.ax", "CreateFilterResult.GetProcAddressError",
			"CreateFilterResult.GetClassObjectError: hr = -5", "CreateFilterResult.CreateInstanceError: hr = -5", null };
		for (int code = 1; code <= 5; code++)
		{
			result[0] = code;
			Assert.Equal(expected[code - 1], Module1.GetMessage((CreateFilterResult*)result));
		}
	}

	// Two holders share one Data_t; the first release only counts down, the last frees it and its BSTR.
	[Fact]
	public void TheBstrHolderIsFreedOnlyWhenItsCountReachesZero()
	{
		Bstr* first = (Bstr*)Module1.AllocateMemory(4);
		Bstr* second = (Bstr*)Module1.AllocateMemory(4);
		Module1.ConstructBstr(first, Wide("abc"));
		// The holder points to a shared record whose first int is the BSTR text and whose count at
		// 8 starts at 1.
		byte* data = (byte*)*(int*)first;
		char* text = (char*)*(int*)data;
		Assert.Equal(1, *(int*)(data + 8));
		*(int*)(data + 8) = 2;
		*(int*)second = (int)data;
		Module1.Destroy(first);
		Assert.Equal(0, *(int*)first);
		Assert.Equal(1, *(int*)(data + 8));
		Assert.Equal("abc", new string(text));
		Module1.Destroy(second);
		Assert.False(NativeHeap.Free(data));
		// The BSTR allocation begins two characters before the text, and a failed free shows it
		// was already released.
		Assert.False(NativeHeap.Free(text - 2));
	}

	// Output that does not fit is cut, terminated and reported; an exact fit gets its terminator too.
	[Fact]
	public void FormattedAndCopiedTextIsTerminatedWhenItDoesNotFit()
	{
		int* args = (int*)Module1.AllocateMemory(16);
		args[0] = -5;
		args[1] = (int)Wide("ab");
		args[2] = 255;
		args[3] = -1;
		// The arguments are packed as 32-bit ints, with the string passed as a pointer. 255 prints
		// as ff and −1 under %u as 4294967295.
		char* format = Wide("%d-%s %x %u%%");
		char* dest = (char*)Module1.AllocateMemory(64);
		uint* written = (uint*)Module1.AllocateMemory(4);
		const string full = "-5-ab ff 4294967295%";
		// 64 and 21 both fit the 20 characters and a terminator. Size 4 keeps 3 characters and
		// reports an error, and the count written excludes the terminator.
		foreach (var (size, hr, text) in new[] { (64u, 0, full), (21u, 0, full), (4u, -2147024774, "-5-") })
		{
			// Refilling with 'z' means a missing terminator would show up in the read text.
			for (int i = 0; i < 32; i++)
				dest[i] = 'z';
			Assert.Equal(hr, Module1.FormatWorker(dest, size, written, format, (sbyte*)args));
			Assert.Equal(text, new string(dest));
			Assert.Equal((uint)text.Length, *written);
		}
		Assert.Equal(0, Module1.StringCopy(dest, 8, Wide("abc")));
		Assert.Equal("abc", new string(dest));
		// Copying into 3 characters keeps "ab" plus a terminator and returns an error.
		Assert.Equal(-2147024774, Module1.StringCopy(dest, 3, Wide("abcdef")));
		Assert.Equal("ab", new string(dest));
	}
}
