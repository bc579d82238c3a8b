/*
 * ASN.1 set parser that yields successive elements through ReadObject.
 */
namespace Org.BouncyCastle.Asn1
{
	public interface Asn1SetParser : IAsn1Convertible
	{
		IAsn1Convertible ReadObject();
	}
}
