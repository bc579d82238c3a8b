/*
 * Common web view contract: a version, and Show with a URL, JSON options and a callback.
 */
namespace DraveLio
{
	public interface ICommonWebView
	{
		string VERSION { get; }

		void Show(string url, string configuration, UIView.UIViewDelegate callback);
	}
}
