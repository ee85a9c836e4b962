/*
 * Declares change-notification delegates and interfaces for collections and properties, along with
 * the five actions a collection change can report, numbered 0 to 4 from Add to Reset.
 */
namespace Newtonsoft.Json.ObservableSupport {
	public delegate void AddingNewEventHandler(object sender, AddingNewEventArgs e);

	public interface INotifyCollectionChanged {
		event NotifyCollectionChangedEventHandler CollectionChanged;
	}

	public interface INotifyPropertyChanging {
		event PropertyChangingEventHandler PropertyChanging;
	}

	public enum NotifyCollectionChangedAction {
		Add = 0,
		Remove = 1,
		Replace = 2,
		Move = 3,
		Reset = 4,
	}

	public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);

	public delegate void PropertyChangingEventHandler(object sender, PropertyChangingEventArgs e);
}
