/*
 * Customer-support contract: a version, the FAQ and GUIDE locations, and a JSON layout setter.
 */
namespace DraveLio
{
	public interface ICustomerSupport
	{
		string VERSION { get; }

		int FAQ { get; }

		int GUIDE { get; }

		void SetViewConfiguration(string configuration);
	}
}
