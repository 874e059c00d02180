/*
 * An exception that carries only the message its constructor receives.
 */
using System;

namespace melvimex
{
	public class DShowTimeoutException : Exception
	{
		public DShowTimeoutException(string message) : base(message)
		{
		}
	}
}
