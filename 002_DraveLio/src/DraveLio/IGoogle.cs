/*
 * Google module contract; only its version string is required here.
 */
namespace DraveLio
{
	public interface IGoogle
	{
		string VERSION { get; }
	}
}
