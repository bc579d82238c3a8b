/*
 * Base contract: anything convertible into an Asn1Object through ToAsn1Object.
 */
namespace Org.BouncyCastle.Asn1
{
	public interface IAsn1Convertible
	{
		Asn1Object ToAsn1Object();
	}
}
