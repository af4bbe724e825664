/*
 * Scraping modes, Single at 1 and Multi at 2; zero names none.
 */
using System;

namespace LanvaLix.Scraped.Core
{
    public enum ScrapingMode
    {
        Single = 1,
        Multi = 2
    }
}
