/*
 * Table row describing a country, keyed by COUNTRY_ID cast to int, whose display name is looked up
 * in StringTable by COUNTRY_STRING.
 */
using UnityEngine;

public class CountryProperty : IProperty<int>
{
	public NmIntImpl     COUNTRY_ID;
	public string       COUNTRY_RESOURCE;
	public string       COUNTRY_STRING;

	// table setting할 때만 필요.
	public int COUNTRY_SEQ;

	public int GetKey()
	{
		return (int)COUNTRY_ID;
	}

	public string GetCountryName()
	{
		return StringTable.Get(COUNTRY_STRING);
	}
}
