/*
 * Holds downloaded page text per URL in memory, and drops an entry on the first read after it is
 * more than a day old. Stamping and expiry share one clock. That clock can be replaced through
 * CurrentDateTimeOverride, but only when UnitTestDetector reports a test run.
 */
using System.Collections.Generic;
using System;

namespace Lannetra.Components.AVVApprovement
{
    public class HtmlPageCache
    {
        private Dictionary<string, CachedPage> _cache = new Dictionary<string, CachedPage>();

        private class CachedPage
        {
            public CachedPage(string pageContents)
            {
                PageContents = pageContents;
                TimeStamp = CurrentDateTimeOverride ?? DateTime.Now;
            }

            public DateTime TimeStamp { get; private set; }

            public string PageContents { get; private set; }
        }

        /// <summary>
        /// Intended for unit tests of this class only. Do not set in production code.
        /// </summary>
        public static DateTime? CurrentDateTimeOverride
        {
            get { return _currentDateTimeOverride; }
            set
            {
                if (!UnitTestDetector.IsInUnitTest)
                    throw new InvalidOperationException("CurrentDateTimeOverride is only allowed for unit tests");

                _currentDateTimeOverride = value;
            }
        }

        private static DateTime? _currentDateTimeOverride;

        private static DateTime CurrentDateTime
        {
            get { return CurrentDateTimeOverride ?? DateTime.Now; }
        }

        public void CachePage(string url, string pageContents)
        {
            // Caching a URL again replaces its entry and restarts the one-day lifetime.
            _cache[url] = new CachedPage(pageContents);
        }

        public string GetCachedPage(string url)
        {
            CachedPage cachedPage;
            if (!_cache.TryGetValue(url, out cachedPage))
                return null;

            // Expiry is strict. For a page stored at 10:00, a read at 10:00 the next day still
            // returns it; a read at 10:01 removes it and returns null.
            if (CurrentDateTime - cachedPage.TimeStamp > TimeSpan.FromDays(1))
            {
                _cache.Remove(url);
                return null;
            }

            return cachedPage.PageContents;
        }

        public void Clear()
        {
            _cache.Clear();
        }
    }
}
