/*
 * Orders strings naturally in the current culture through one shared NaturalComparer, so runs of
 * digits compare by value, putting "Clip 2" before "Clip 10". Pairs that are not both strings fall
 * back to Comparer.Default.
 */
using GihanSoft.String;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Pelberia.Editor.ViewModel.Panels
{
    public class NaturalStringComparer : IComparer<string>, IComparer<object>
    {
        private static readonly NaturalComparer BaseComparer = new NaturalComparer(StringComparison.CurrentCulture);

        private static NaturalStringComparer _instance;

        protected NaturalStringComparer()
        {
        }

        public int Compare(string left, string right)
        {
            return BaseComparer.Compare(left, right);
        }

        public int Compare(object x, object y)
        {
            if (x is string && y is string)
            {
                return Compare((string)x, (string)y);
            }

            return Comparer.Default.Compare(x, y);
        }

        /// <summary>
        /// Created on first read; the constructor is protected, so code outside subclasses uses
        /// this shared instance.
        /// </summary>
        public static NaturalStringComparer Instance => _instance ?? (_instance = new NaturalStringComparer());
    }
}
