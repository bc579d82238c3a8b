/*
 * Shows a view at an int location and reports back through UIView.UIViewDelegate.
 */
namespace DraveLio
{
	public interface IUIView
	{
		void Show(int location, UIView.UIViewDelegate callback);
	}
}
