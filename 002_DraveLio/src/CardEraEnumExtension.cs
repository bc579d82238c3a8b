/// <summary>
/// Adds extension methods that cast a CardEraEnum to its integer value and group eras into dark or
/// light teams.
/// </summary>
public static class CardEraEnumExtension
{ 
	public static int ToInt(this CardEraEnum _eraEnum)
	{
		return (int)_eraEnum;
	}

	public static TeamType ConvertTeamType(this CardEraEnum _eraEnum)
	{
		switch(_eraEnum)
		{
			case CardEraEnum.Galactic_Empire:
			case CardEraEnum.Separatists:
			case CardEraEnum.First_Order:
			case CardEraEnum.Dark_Side:
				return TeamType.Dark;
			case CardEraEnum.Rebel_Alliance:
			case CardEraEnum.Galactic_Republic:
			case CardEraEnum.Resistance:
			case CardEraEnum.Light_Side:
				return TeamType.Light;
		}

		// Any era not listed above maps to Unknown.
		return TeamType.Unknown;
	}	
}
