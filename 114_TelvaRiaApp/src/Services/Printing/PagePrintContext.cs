/*
 * Holds the results of grid page building: one control per page with a page label produced on
 * demand, and a set of pages with its vertical and horizontal page counts. A promise pairs that
 * set with the builder that produced it and forwards page numbering settings to the builder.
 */
using Avalonia.Controls;
using System;
using System.Collections.Generic;

namespace TelvaRia.App.Services.Printing
{
    public class PagePrintContext
    {
        private readonly Func<string> _pageNumberingCallback;

        public PagePrintContext(
            Control pageControl,
            Func<string> pageNumberingCallback)
        {
            PageControl = pageControl;
            _pageNumberingCallback = pageNumberingCallback;
        }

        public Control PageControl { get; }

        /// <summary>
        /// Invokes the callback on every read, so the label reflects state at read time, not at
        /// construction.
        /// </summary>
        public string PageNumberingLabel => _pageNumberingCallback();
    }

    public class PagePrintContextSet : PagePrintCounter
    {
        public PagePrintContextSet(
            IReadOnlyCollection<PagePrintContext> pages,
            int verticalPagesCount,
            int horizontalPagesCount
        )
            : base(verticalPagesCount, horizontalPagesCount)
        {
            Pages = pages;
        }

        public IReadOnlyCollection<PagePrintContext> Pages { get; }
    }

    public abstract class PagePrintCounter
    {
        protected PagePrintCounter(
            int verticalPagesCount,
            int horizontalPagesCount
        )
        {
            VerticalPagesCount = verticalPagesCount;
            HorizontalPagesCount = horizontalPagesCount;
        }

        public int VerticalPagesCount { get; }
        public int HorizontalPagesCount { get; }
        /// <summary>
        /// Emptiness depends only on the vertical count; the horizontal count is ignored.
        /// </summary>
        public bool IsEmpty => VerticalPagesCount == 0;
    }

    public class PagePrintPromise
    {
        private readonly IPrintGridBuilder _builder;
        private readonly PagePrintContextSet _pageContextSet;

        public PagePrintPromise(IPrintGridBuilder builder, PagePrintContextSet pageContextSet)
        {
            _builder = builder;
            _pageContextSet = pageContextSet;
        }

        /// <summary>
        /// Exposes the same set, seen through its counter base.
        /// </summary>
        public PagePrintCounter PagesCounter => _pageContextSet;

        public void SetFirstPageNo(int firstPageNo)
        {
            _builder.WithFirstPageNo(firstPageNo);
        }

        public void SetVerticalPageCount(int pageCount)
        {
            _builder.WithVerticalPageCount(pageCount);
        }

        /// <summary>
        /// Returns the set passed to the constructor; nothing is rebuilt.
        /// </summary>
        public PagePrintContextSet GetPagesContexts()
        {
            return _pageContextSet;
        }
    }
}
