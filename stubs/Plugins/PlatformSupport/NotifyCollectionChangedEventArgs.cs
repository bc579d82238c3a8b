// Stand-in for PlatformSupport.Collections (observable collections): the event data its collection-changed handlers take.
// (The rest of that library is in the game's source.)
using System;

namespace PlatformSupport.Collections.Specialized
{
    public class NotifyCollectionChangedEventArgs : EventArgs { }
}
