namespace melvimex
{
	public static class MediaInfo
	{
		/// <summary>
		/// Greatest common divisor of the absolute values; 0 when both are 0.
		/// </summary>
		public static int GetGCD(int a, int b)
		{
			return (int)global::Module1.GetGCD((uint)System.Math.Abs(a), (uint)System.Math.Abs(b));
		}
	}
}
