/*
 * Review view contract exposing a version, an int REVIEW and a configuration string.
 */
namespace DraveLio
{
	public interface IReview
	{
		string VERSION { get; }

		int REVIEW { get; }

		void SetViewConfiguration(string configuration);
	}
}
