// Stand-in for the C runtime's memory and wide-string functions the native library calls:
// memmove_s, memcpy_s, wcslen and _vsnwprintf.
using System;
using System.Text;

internal partial class Module1
{
	/// <summary>memmove_s: copies count bytes, overlapping ranges included.</summary>
	internal static unsafe void MoveMemory(void* destination, uint destinationSize, void* source, uint count)
	{
		byte* to = (byte*)destination;
		byte* from = (byte*)source;
		// Mono's Buffer.MemoryCopy copies forward, so a destination overlapping the source from
		// above is copied from the end.
		if (to > from && to < from + count && count <= destinationSize)
		{
			for (uint index = count; index-- > 0;)
			{
				to[index] = from[index];
			}
			return;
		}
		Buffer.MemoryCopy(source, destination, destinationSize, count);
	}

	/// <summary>memcpy_s with the source given as a 32-bit address.</summary>
	internal static unsafe void CopyMemory(void* destination, uint destinationSize, int source, uint count)
	{
		MoveMemory(destination, destinationSize, (void*)source, count);
	}

	/// <summary>wcslen.</summary>
	internal static unsafe uint GetStringLength(char* text)
	{
		char* end = text;
		while (*end != '\0')
		{
			end++;
		}
		return (uint)(end - text);
	}

	/// <summary>
	/// _vsnwprintf for %d, %u, %x, %s and %%, each argument 4 bytes of the va_list: writes at
	/// most count characters and returns how many, or -1 when the output does not fit. The
	/// terminator is written only when there is room for it.
	/// </summary>
	internal static unsafe int FormatNative(char* destination, uint count, char* format, sbyte* args)
	{
		StringBuilder text = new StringBuilder();
		for (char* f = format; *f != '\0'; f++)
		{
			if (*f != '%' || f[1] == '\0')
			{
				text.Append(*f);
				continue;
			}
			f++;
			int argument = *f == '%' ? 0 : *(int*)args;
			switch (*f)
			{
				case 'd': text.Append(argument); break;
				case 'u': text.Append((uint)argument); break;
				case 'x': text.Append(argument.ToString("x")); break;
				case 's': text.Append(new string((char*)argument)); break;
				default: text.Append(*f); continue;
			}
			args += 4;
		}
		int length = (int)Math.Min((uint)text.Length, count);
		for (int index = 0; index < length; index++)
		{
			destination[index] = text[index];
		}
		if (text.Length > count)
		{
			return -1;
		}
		if (length < count)
		{
			destination[length] = '\0';
		}
		return length;
	}
}
