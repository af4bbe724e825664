/*
 * Hands a disposable to a parent through AddChildDisposable or AddModelDisposable.
 */
using System;
using Pelberia.Common;

namespace System
{
    public static class DisposableExtensions
    {
        public static void DisposeWith(this IDisposable @this, IDisposableParent parent)
        {
            // A null receiver throws ArgumentNullException and an object passed as its own parent
            // throws ArgumentException; only after these checks is a null parent treated as a
            // silent no-op.
            CommonContract.Requires<ArgumentNullException>(@this != null);
            CommonContract.Requires<ArgumentException>(!ReferenceEquals(@this, parent));

            if (parent == null)
                return;

            parent.AddChildDisposable(@this);
        }

        public static void DisposeWithModel(this IDisposable @this, IDisposableModelParent disposableModelParent)
        {
            CommonContract.Requires<ArgumentNullException>(@this != null);
            CommonContract.Requires<ArgumentException>(!ReferenceEquals(@this, disposableModelParent));

            if (disposableModelParent == null)
                return;

            disposableModelParent.AddModelDisposable(@this);
        }
    }
}
