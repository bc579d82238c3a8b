/*
 * IUIView whose Show does nothing and never calls the callback.
 */
using DraveLio.Internal;

namespace DraveLio
{
    public class UIViewPlatform : IUIView
    {
        public void Show(int location, UIView.UIViewDelegate callback)
        {

        }
    }
}
