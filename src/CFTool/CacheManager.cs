/*
 * Wraps the ASP.NET application cache: an entry expires a fixed number of seconds after it is
 * inserted, never slides, and Get gives null once it is gone.
 */
using System;
using System.Web;
using System.Web.Caching;

namespace CFTool
{
    public static class CacheManager
    {
        public static object Get(string key)
        {
            return HttpRuntime.Cache.Get(key);
        }

        public static void Insert(string key, object value, int seconds)
        {
            HttpRuntime.Cache.Insert(key, value, null, DateTime.Now.AddSeconds(seconds), Cache.NoSlidingExpiration);
        }
    }
}
