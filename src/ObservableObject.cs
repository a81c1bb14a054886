using System;
using System.ComponentModel;

/// <summary>
/// Our own implementation of a observable object. Implements a IDisposable so it can be cleaned up
/// as needed.
/// </summary>
public class ObservableObject : INotifyPropertyChanged, IDisposable
{
   protected ObservableObject()
   {
   }

   public event PropertyChangedEventHandler PropertyChanged;

   protected Action<PropertyChangedEventArgs> GetRaisePropertyChanged()
   {
      // The field is read when the action runs, not when it is made, so handlers added later are
      // still reached; with no handlers it does nothing.
      return newVal => PropertyChanged?.Invoke(this, newVal);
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
