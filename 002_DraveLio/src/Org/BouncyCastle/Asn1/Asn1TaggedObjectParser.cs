/*
 * Tagged object parser exposing its tag number and a parser for the inner object.
 */
namespace Org.BouncyCastle.Asn1
{
	public interface Asn1TaggedObjectParser : IAsn1Convertible
	{
		int TagNo { get; }

		IAsn1Convertible GetObjectParser(int tag, bool isExplicit);
	}
}
