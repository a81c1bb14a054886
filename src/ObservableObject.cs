using System;
using System.ComponentModel;

/// <summary>
/// Our own implementation of a observable object. Implements a IDisposable so it can be cleaned up
/// as needed.
/// </summary>
public class ObservableObject : INotifyPropertyChanged, IDisposable
{
   private PropertyChangedEventHandler propertyChanged;

   protected ObservableObject()
   {
   }

   public event PropertyChangedEventHandler PropertyChanged
   {
      add
      {
         PropertyChangedEventHandler expected;
         PropertyChangedEventHandler current = propertyChanged;

         // Same lock-free retry loop as in TrackingObservableCollection.
         do
         {
            expected = current;
            PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(expected, value);
            current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, combined, expected);
         }
         while (current != expected);
      }
      remove
      {
         PropertyChangedEventHandler expected;
         PropertyChangedEventHandler current = propertyChanged;

         do
         {
            expected = current;
            PropertyChangedEventHandler remaining = (PropertyChangedEventHandler)Delegate.Remove(expected, value);
            current = System.Threading.Interlocked.CompareExchange(ref propertyChanged, remaining, expected);
         }
         while (current != expected);
      }
   }

   protected Action<PropertyChangedEventArgs> GetRaisePropertyChanged()
   {
      // The field is read when the action runs, not when it is made, so handlers added later are
      // still reached; with no handlers it does nothing.
      return newVal => propertyChanged?.Invoke(this, newVal);
   }

   public void Dispose()
   {
      DisposeResources();
   }

   /// <summary>
   /// Override to release resources; the base keeps no disposed flag, so every Dispose call reaches
   /// here.
   /// </summary>
   protected virtual void DisposeResources()
   {
   }
}
