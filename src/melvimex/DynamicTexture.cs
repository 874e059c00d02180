/*
 * An empty class with no fields, methods or state of its own.
 */
namespace melvimex
{
	public class DynamicTexture
	{
	}
}
