/*
 * Re-raises property changes of the items it holds as a single ItemPropertyChanged event on the
 * collection. Collection change notifications keep the subscriptions in step: added items and
 * incoming replacements get the handler attached, and removed items and outgoing replacements have
 * it detached, before base listeners are told. Clearing detaches from the current items
 * separately, since the base Reset notification lists no old items.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections.ObjectModel;

/// <summary>
/// An ObservableCollection wrapper that finds and emits PropertyChanged changes for
/// collection objects that are nativity INotifyPropertyChanged enabled
/// </summary>
public class TrackingObservableCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
{
   public delegate void ItemPropertyChangedHandler(Object sender, PropertyChangedEventArgs e);
   /// <summary>
   /// Add, Remove and Replace change subscriptions here; clearing is handled in ClearItems.
   /// </summary>
   protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
   {
      if (args.Action == NotifyCollectionChangedAction.Add || args.Action == NotifyCollectionChangedAction.Replace)
      {
         SubscribeItems(args.NewItems);
      }

      if (args.Action == NotifyCollectionChangedAction.Remove || args.Action == NotifyCollectionChangedAction.Replace)
      {
         UnsubscribeItems(args.OldItems);
      }

      base.OnCollectionChanged(args);
   }

   protected override void ClearItems()
   {
      // Runs before base.ClearItems empties the list, because afterwards the items could no longer
      // be reached to detach them.
      UnsubscribeItems(this);
      base.ClearItems();
   }

   private void SubscribeItems(IList items)
   {
      foreach (INotifyPropertyChanged item in items)
      {
         // Null entries are skipped rather than subscribed.
         if (item != null)
         {
            item.PropertyChanged += OnItemPropertyChanged;
         }
      }
   }

   private void UnsubscribeItems(IList items)
   {
      foreach (INotifyPropertyChanged item in items)
      {
         if (item != null)
         {
            item.PropertyChanged -= OnItemPropertyChanged;
         }
      }
   }

   public event ItemPropertyChangedHandler ItemPropertyChanged;

   private void OnItemPropertyChanged(Object sender, PropertyChangedEventArgs e)
   {
      if (ItemPropertyChanged != null)
      {
         // The sender passed on is the item that changed, not the collection.
         ItemPropertyChanged(sender, e);
      }
   }
}
