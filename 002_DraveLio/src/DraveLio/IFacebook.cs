/*
 * Facebook module contract; only its version string is required here.
 */
namespace DraveLio
{
	public interface IFacebook
	{
		string VERSION { get; }
	}
}
