 
namespace ColorToolSet
{
	/// <summary>
	/// This class presents a HSV color. Its components has all double type
	/// variables in the range of 0.0 to 1.0 but 0.0 to 360.0 for H.
	/// </summary>
	public struct HsvColor
	{
		#region Public variables.

		public double H;
		public double S;
		public double V;

		/// <summary>Normalized h in the range of 0.0f-1.0f</summary>
		public float normalizedH
		{
			// H is stored in degrees, so 180 gives 0.5. Nothing clamps or wraps H, S or V.
			get{ return (float)H / 360f; }
			set{ H = value * 360; }
		}
		/// <summary>Normalized s in the range of 0.0f-1.0f</summary>
		public float normalizedS
		{
			get{ return (float)S; }
			set{ S = value; }
		}
		/// <summary>Normalized v in the range of 0.0f-1.0f</summary>
		public float normalizedV
		{
			get{ return (float)V; }
			set{ V = value; }
		}

		#endregion

		/// <summary>
		/// A new HsvColor instance is constructed.
		/// </summary>
		/// <param name="h">H value of the color.</param>
		/// <param name="s">S value of the color.</param>
		/// <param name="v">V value of the color.</param>
		public HsvColor( double h, double s, double v )
		{
			this.H = h;
			this.S = s;
			this.V = v;
		}

		public override string ToString()
		{
			// "f2" follows the current culture, so the decimal separator may be a comma. In
			// invariant culture the output looks like {180.00,0.50,1.00}.
			return "{" + H.ToString( "f2" ) + "," + S.ToString( "f2" )
				+ "," + V.ToString( "f2" ) + "}";
		}
	}
}
