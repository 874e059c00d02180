/*
 * Converts a .NET string into a native string object by marshalling a temporary unmanaged ANSI or
 * UTF-16 copy, tidying the target, assigning from the copy and then freeing it.
 */
using System;
using System.Runtime.InteropServices;

namespace melvimex
{
	public class UnManagedString
	{
		public static unsafe void String2string(ad* @out, string @in)
		{
			IntPtr source = Marshal.StringToHGlobalAnsi(@in);
			global::Module1.Tidy(@out);
			global::Module1.Assign(@out, (sbyte*)source.ToPointer());
			Marshal.FreeHGlobal(source);
		}

		public static unsafe void String2wstring(cy* @out, string @in)
		{
			IntPtr source = Marshal.StringToHGlobalUni(@in);
			global::Module1.Tidy(@out);
			global::Module1.Assign(@out, (char*)source.ToPointer());
			Marshal.FreeHGlobal(source);
		}
	}
}
