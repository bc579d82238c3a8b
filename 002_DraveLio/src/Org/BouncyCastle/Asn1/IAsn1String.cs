/*
 * ASN.1 string type that returns its value through GetString.
 */
namespace Org.BouncyCastle.Asn1
{
	public interface IAsn1String
	{
		string GetString();
	}
}
