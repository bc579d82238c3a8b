namespace Protocol
{
	public static class Config
	{
		/// <summary>
		/// Shop product layouts; ProductPage picks the prefab at index format / 100 - 1.
		/// </summary>
		public static class ProductFormat
		{
			public const int TYPE_100 = 100;
			public const int TYPE_200 = 200;
		}
	}
}
