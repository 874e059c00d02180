namespace melvimex
{
	public static class MediaInfo
	{
		/// <summary>
		/// Greatest common divisor of the absolute values; 0 when both are 0.
		/// </summary>
		public static int GetGCD(int a, int b)
		{
			a = System.Math.Abs(a);
			b = System.Math.Abs(b);
			while (b != 0)
			{
				int rest = a % b;
				a = b;
				b = rest;
			}
			return a;
		}
	}
}
