namespace PlatformSupport.Collections.Specialized {
	public enum NotifyCollectionChangedAction {
		// One or more items have been added to the collection.
		Add = 0,
		// One or more items have been removed from the collection.
		Remove = 1,
		// One or more items have been changed in the collection.
		Replace = 2,
		// One or more items have been moved in the collection.
		Move = 3,
		// The contents of the collection have changed dramatically.
		Reset = 4
	}
	// Notify the system that a collection has changed.
	public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);
}
