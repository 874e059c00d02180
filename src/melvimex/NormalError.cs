/*
 * An exception type whose only state is the message passed in.
 */
using System;

namespace melvimex
{
	public class NormalError : Exception
	{
		public NormalError(string message) : base(message)
		{
		}
	}
}
