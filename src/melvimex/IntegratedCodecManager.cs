namespace melvimex
{
	public static class IntegratedCodecManager
	{
		public enum DecodeMode
		{
			None,
		}

		/// <summary>
		/// The decode mode the manual filter setup runs under; None skips it.
		/// </summary>
		public static DecodeMode decodeMode;
	}

	public enum VideoStreamType
	{
	}

	public enum AudioStreamType
	{
	}
}
