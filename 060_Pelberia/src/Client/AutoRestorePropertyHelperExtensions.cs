using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using ReactiveUI;

namespace Pelberia.Client
{
    /// <summary>
    /// Series of helper methods for unsetting a property based on a conditional predicate, and restoring the original
    /// value once the predicate "passes". Useful for preserving state when dependency properties are needed.
    /// </summary>
    public static class AutoRestorePropertyHelperExtensions
    {
        /// <summary>
        /// Will reset a property to its default value if the supplied property expression is not "passed".
        /// and restore its value to its previous state when it is.
        /// </summary>
        /// <typeparam name="TSender">The sender.</typeparam>
        /// <typeparam name="TValue">The TV value.</typeparam>
        /// <param name="sender">The sender.</param>
        /// <param name="property">The property.</param>
        /// <param name="canEditProperty">The canEditProperty.</param>
        public static IDisposable SetupAutoRestoreProperty<TSender, TValue>(this TSender sender, Expression<Func<TSender, TValue>> property, Expression<Func<TSender, bool>> canEditProperty)
        {
            // The returned handle owns the subscription; disposing it stops further unsetting and
            // restoring but leaves the property at whatever value it currently holds.
            return new AutoRestorePropertyHelper<TSender, TValue>(sender, property, canEditProperty);
        }

        private class AutoRestorePropertyHelper<TSender, TValue> : IDisposable
        {
            private CompositeDisposable _disposables = new CompositeDisposable();

            internal AutoRestorePropertyHelper(TSender sender,
                                               Expression<Func<TSender, TValue>> property,
                                               Expression<Func<TSender, bool>> canEditProperty)
            {
                // Only a direct member access such as x => x.Name is accepted; a field, a nested
                // path or a conversion wrapper yields no PropertyInfo and throws here.
                var propertyInfo = (property.Body as MemberExpression)?.Member as System.Reflection.PropertyInfo;
                if (propertyInfo == null)
                {
                    throw new ArgumentException("Cannot resolve property from the supplied expression");
                }

                // These locals are captured by the subscription and hold the saved value between
                // the blocking and the unblocking notification.
                bool wasForcedToUnset = false;
                TValue savedValue = default;

                // WhenAnyValue emits the current value on subscribe, so a property that is already
                // blocked is cleared immediately at setup.
                sender.WhenAnyValue(canEditProperty).Subscribe(
                                                               (canEdit) =>
                                                               {
                                                                   // The expression is recompiled on every
                                                                   // notification.
                                                                   var currentValue = property.Compile().Invoke(sender);
                                                                   if (!canEdit)
                                                                   {
                                                                       // A value already equal to default is left alone and
                                                                       // not saved, so a later unblock restores nothing for
                                                                       // it.
                                                                       if (!Equals(currentValue, default(TValue)))
                                                                       {
                                                                           // Repeated blocked notifications with a non-default
                                                                           // value overwrite the saved value, so the most
                                                                           // recent value set while blocked wins.
                                                                           savedValue = (TValue)propertyInfo.GetValue(sender);

                                                                           // defaults to null.
                                                                           propertyInfo.SetValue(sender, default(TValue));

                                                                           wasForcedToUnset = true;
                                                                       }
                                                                   }
                                                                   else
                                                                   {
                                                                       // Restores only if this helper cleared the value; an
                                                                       // unblock without a prior clear leaves the property
                                                                       // untouched.
                                                                       if (wasForcedToUnset)
                                                                       {
                                                                           propertyInfo.SetValue(sender, savedValue);
                                                                           wasForcedToUnset = false;
                                                                       }
                                                                   }
                                                               })
                                  .DisposeWith(_disposables);
            }

            public void Dispose()
            {
                _disposables.Dispose();
            }
        }
    }
}
