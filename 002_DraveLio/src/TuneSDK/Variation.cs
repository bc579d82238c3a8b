/*
 * Serializable record of a variation's id, name and letter strings.
 */
using System;

namespace TuneSDK
{

    [Serializable]
	public class Variation
	{
		public String id;
		public String name;
		public String letter;
    }
}
