/*
 * Assigns a property's backing field and, when the new value differs under the type's default
 * equality comparer, passes fresh PropertyChangedEventArgs to a supplied raise callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

/// <summary>
/// Handles logic on how to handle the property changed event
/// </summary>
public static class NotifyPropertyExtensions
{
   /// <summary>
   /// Omitting propertyName uses the calling member's name; a null raise still stores the value but
   /// sends no notification.
   /// </summary>
   public static void SetProperty<T>(this INotifyPropertyChanged source, ref T field, T value, Action<PropertyChangedEventArgs> raise, [CallerMemberName] String propertyName = null)
   {
      if (EqualityComparer<T>.Default.Equals(field, value))
      {
         return;
      }

      field = value;

      if (raise != null)
      {
         raise(CreateEventArgs(propertyName));
      }
   }

   internal static PropertyChangedEventArgs CreateEventArgs(String propertyName)
   {
      return new PropertyChangedEventArgs(propertyName);
   }
}
