/*
 * An empty class that declares no fields, methods or constructors.
 */
namespace melvimex
{
	public class PlanerYUVTextureSetYV
	{
	}
}
