/*
 * Promotion module contract: a version and the MAIN view location.
 */
namespace DraveLio
{
	public interface IPromotion
	{
		string VERSION { get; }

		int MAIN { get; }
	}
}
