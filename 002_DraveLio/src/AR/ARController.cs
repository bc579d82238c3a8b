/*
 * GetInstance always returns null, so callers never receive a controller instance.
 */
namespace AR
{
	public class ARController
	{
		public static IARController GetInstance()
		{
			return null;
		}
	}
}
