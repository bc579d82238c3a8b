namespace PlatformSupport.Collections.ObjectModel {
	/// <summary>
	/// The event uses the NotifyCollectionChangedEventHandler declared in this namespace. An
	/// identical delegate in PlatformSupport.Collections.Specialized is a separate type, so a
	/// handler of that type cannot be subscribed here without wrapping it.
	/// </summary>
	public interface INotifyCollectionChanged {
		event NotifyCollectionChangedEventHandler CollectionChanged;
	}
	
	// Notify the system that a collection has changed.
	public delegate void NotifyCollectionChangedEventHandler(object sender, PlatformSupport.Collections.Specialized.NotifyCollectionChangedEventArgs e);
}
