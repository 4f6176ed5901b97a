using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Sources.Backend.Model
{
	/// <summary>
	/// An ObservableCollection whose Reset replaces every item with a single Reset notification.
	/// </summary>
	public class ObservableCollectionFast<T> : ObservableCollection<T>
	{
		public void Reset(IEnumerable<T> items)
		{
			Items.Clear();
			foreach (T item in items)
			{
				Items.Add(item);
			}
			OnPropertyChanged(new PropertyChangedEventArgs("Count"));
			OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
			OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
		}
	}
}
