// Stand-in for the Win32 and COM runtime calls of the native library, doing their work on this
// machine: a table of int handles (never 0 or -1) over .NET mutexes, events and file streams;
// critical sections keyed by their address; CreateFileW and GetLastError; GetProcessHeap and
// HeapFree over the heap stand-in; SysAllocString and SysFreeString; InterlockedDecrement;
// _com_issue_error; and CoUninitialize, which has nothing to undo here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

internal static class NativeHandles
{
	private static readonly Dictionary<int, object> objects = new Dictionary<int, object>();
	private static int last;

	[ThreadStatic] internal static int lastError;

	/// <summary>Puts an object in the table and returns its handle.</summary>
	internal static int Open(object target)
	{
		lock (objects)
		{
			last += 4;
			objects[last] = target;
			return last;
		}
	}

	internal static object Get(int handle)
	{
		object target;
		lock (objects)
		{
			objects.TryGetValue(handle, out target);
		}
		return target;
	}

	/// <summary>Takes the handle out of the table and disposes its object; false when not open.</summary>
	internal static bool Close(int handle)
	{
		object target;
		lock (objects)
		{
			if (!objects.TryGetValue(handle, out target))
			{
				return false;
			}
			objects.Remove(handle);
		}
		(target as IDisposable)?.Dispose();
		return true;
	}
}

internal partial class Module1
{
	private static readonly Dictionary<long, object> criticalSections = new Dictionary<long, object>();

	private static readonly int processHeap = NativeHandles.Open(new object());

	/// <summary>CreateMutexW(NULL, FALSE, NULL): a new unowned mutex.</summary>
	internal static int CreateMutex(int attributes, int initialOwner, int name)
	{
		return NativeHandles.Open(new Mutex(initialOwner != 0));
	}

	/// <summary>WaitForSingleObject: 0 when signalled, 128 abandoned, 258 timed out.</summary>
	internal static uint WaitForSingleObject(int handle, uint timeoutMs)
	{
		WaitHandle waitHandle = NativeHandles.Get(handle) as WaitHandle;
		if (waitHandle == null)
		{
			NativeHandles.lastError = 6;
			return uint.MaxValue;
		}
		try
		{
			return waitHandle.WaitOne(timeoutMs == uint.MaxValue ? Timeout.Infinite : (int)Math.Min(timeoutMs, int.MaxValue)) ? 0u : 258u;
		}
		catch (AbandonedMutexException)
		{
			return 128u;
		}
	}

	/// <summary>ReleaseMutex: 0 when the calling thread does not own the mutex.</summary>
	internal static int ReleaseMutex(int handle)
	{
		try
		{
			((Mutex)NativeHandles.Get(handle)).ReleaseMutex();
			return 1;
		}
		catch (Exception)
		{
			NativeHandles.lastError = 288;
			return 0;
		}
	}

	/// <summary>CloseHandle: 0 for a handle that is not open.</summary>
	internal static int CloseHandle(int handle)
	{
		return NativeHandles.Close(handle) ? 1 : 0;
	}

	/// <summary>SetEvent.</summary>
	internal static int SetEvent(int handle)
	{
		EventWaitHandle waitHandle = NativeHandles.Get(handle) as EventWaitHandle;
		return waitHandle != null && waitHandle.Set() ? 1 : 0;
	}

	private static unsafe object CriticalSectionOf(CriticalSection* section)
	{
		lock (criticalSections)
		{
			object monitor;
			if (!criticalSections.TryGetValue((long)section, out monitor))
			{
				criticalSections[(long)section] = monitor = new object();
			}
			return monitor;
		}
	}

	/// <summary>EnterCriticalSection: re-entrant for the owning thread.</summary>
	internal static unsafe void EnterCriticalSection(CriticalSection* section)
	{
		Monitor.Enter(CriticalSectionOf(section));
	}

	/// <summary>LeaveCriticalSection.</summary>
	internal static unsafe void LeaveCriticalSection(CriticalSection* section)
	{
		Monitor.Exit(CriticalSectionOf(section));
	}

	/// <summary>DeleteCriticalSection.</summary>
	internal static unsafe void DeleteCriticalSection(CriticalSection* section)
	{
		lock (criticalSections)
		{
			criticalSections.Remove((long)section);
		}
	}

	/// <summary>
	/// CreateFileW: opens or creates the file named by the UTF-16 string at name; the handle, or
	/// -1 with the Win32 error for GetLastError.
	/// </summary>
	internal static unsafe void* CreateFileNative(uint name, uint access, uint share, int security, uint disposition, uint flags, int template)
	{
		FileAccess fileAccess = (access & 0x80000000u) != 0 ? ((access & 0x40000000u) != 0 ? FileAccess.ReadWrite : FileAccess.Read) : FileAccess.Write;
		FileMode[] modes = { 0, FileMode.CreateNew, FileMode.Create, FileMode.Open, FileMode.OpenOrCreate, FileMode.Truncate };
		try
		{
			return (void*)NativeHandles.Open(new FileStream(new string((char*)name), modes[disposition], fileAccess, (FileShare)(share & 7)));
		}
		catch (Exception exception)
		{
			// A Win32 error reaches .NET as the HRESULT 0x8007xxxx; any other failure is general.
			NativeHandles.lastError = (exception.HResult & 0xFFFF0000) == 0x80070000 ? exception.HResult & 0xFFFF : 31;
			return (void*)-1;
		}
	}

	internal static uint GetLastErrorNative()
	{
		return (uint)NativeHandles.lastError;
	}

	/// <summary>GetProcessHeap: the handle of the program's heap.</summary>
	internal static unsafe void* GetProcessHeapHandle()
	{
		return (void*)processHeap;
	}

	/// <summary>HeapFree: 0 for another heap or a block the heap did not hand out.</summary>
	internal static unsafe int FreeHeapBlock(void* heap, uint flags, int block)
	{
		return (int)heap == processHeap && NativeHeap.Free((void*)block) ? 1 : 0;
	}

	/// <summary>SysAllocString: the characters of a copy whose byte length stands before them.</summary>
	internal static unsafe char* SysAllocString(char* text)
	{
		if (text == null)
		{
			return null;
		}
		uint length = GetStringLength(text);
		int* block = (int*)AllocateMemory(4 + (length + 1) * 2);
		if (block == null)
		{
			return null;
		}
		*block = (int)length * 2;
		char* copy = (char*)(block + 1);
		MoveMemory(copy, (length + 1) * 2, text, (length + 1) * 2);
		return copy;
	}

	/// <summary>SysFreeString.</summary>
	internal static void SysFreeString(uint text)
	{
		if (text != 0)
		{
			FreeMemory(text - 4);
		}
	}

	/// <summary>InterlockedDecrement: the decremented value.</summary>
	internal static unsafe int InterlockedDecrement(int* value)
	{
		return Interlocked.Decrement(ref *value);
	}

	/// <summary>_com_issue_error: throws the HRESULT.</summary>
	internal static void ComIssueError(int hr)
	{
		throw new COMException("COM error", hr);
	}

	/// <summary>CoUninitialize: no COM runs here, so there is nothing to undo.</summary>
	internal static void CoUninitialize()
	{
	}

	/// <summary>Closes the handle an lc holder owns.</summary>
	internal static void CloseHolderHandle(int handle)
	{
		CloseHandle(handle);
	}
}
