namespace melvimex
{
	/// <summary>
	/// Diagnostic output of the library: a failed assertion is reported and the program goes on.
	/// </summary>
	public static class Debug
	{
		public static void Print(string message)
		{
			System.Console.Error.WriteLine(message);
		}

		public static void Assert(bool condition)
		{
			if (!condition)
			{
				Print("assertion failed at " + new System.Diagnostics.StackTrace(1, true).GetFrame(0));
			}
		}

		public static void DebugAssert(bool condition)
		{
			Assert(condition);
		}
	}
}
