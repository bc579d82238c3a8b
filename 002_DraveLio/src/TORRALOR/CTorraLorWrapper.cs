/*
 * Static entry points the TorraLor holders call to create, read, change and release values behind
 * a long handle, in a plain set and an "sp" set. Each of these returns a fixed 0, 0.0 or false, or
 * does nothing. ctsvar and ctsvarsp therefore hand back 0, and every holder takes its local path.
 * getXorValue is the one method that computes.
 */
namespace TORRALOR
{
	public static class CTorraLorWrapper
	{
		public static long ctsvar(int type)
		{
			return 0L;
		}

		public static bool setnvl(long hHandle, long value)
		{
			return false;
		}

		public static long getnvl(long hHandle)
		{
			return 0L;
		}

		public static bool nvlad(long hHandle, long value)
		{
			return false;
		}

		public static bool nvlsu(long hHandle, long value)
		{
			return false;
		}

		public static bool setfvl(long hHandle, float value)
		{
			return false;
		}

		public static float getfvl(long hHandle)
		{
			return 0f;
		}

		public static bool fvlad(long hHandle, float value)
		{
			return false;
		}

		public static bool fvlsu(long hHandle, float value)
		{
			return false;
		}

		public static bool setdvl(long hHandle, double value)
		{
			return false;
		}

		public static double getdvl(long hHandle)
		{
			return 0.0;
		}

		public static bool dvlad(long hHandle, double value)
		{
			return false;
		}

		public static bool dvlsu(long hHandle, double value)
		{
			return false;
		}

		public static void rlsvar(long hHandle)
		{
		}

		public static long ctsvarsp(int type)
		{
			return 0L;
		}

		public static bool setnvlsp(long hHandle, long value)
		{
			return false;
		}

		public static long getnvlsp(long hHandle)
		{
			return 0L;
		}

		public static bool setfvlsp(long hHandle, float value)
		{
			return false;
		}

		public static float getfvlsp(long hHandle)
		{
			return 0f;
		}

		public static bool setdvlsp(long hHandle, double value)
		{
			return false;
		}

		public static double getdvlsp(long hHandle)
		{
			return 0.0;
		}

		public static void rlsvarsp(long hHandle)
		{
		}

		/// <summary>
		/// XOR with a fixed constant is its own inverse: getXorValue(getXorValue(x)) equals x,
		/// which lets holders store a masked copy and recover it on read.
		/// </summary>
		public static long getXorValue(long value)
		{
			return value ^ 2154768063195136021L;
		}
	}
}
