using System;
using System.Collections.Generic;
using Prism.Regions;

namespace LandaDex.CoreServices.Navigation
{
    /// <summary>
    /// وضعیت ناوبری بین صفحات
    /// </summary>
    public class NavigationState
    {
        /// <summary>
        /// Route فعلی
        /// </summary>
        public string CurrentRoute { get; set; }

        /// <summary>
        /// نام برند فعلی
        /// </summary>
        public string Brand { get; set; }

        /// <summary>
        /// نام سیستم فعلی
        /// </summary>
        public string System { get; set; }

        /// <summary>
        /// نام ماژول فعلی
        /// </summary>
        public string Module { get; set; }

        /// <summary>
        /// عملیات فعلی
        /// </summary>
        public string Operation { get; set; }

        /// <summary>
        /// پارامترهای navigation
        /// </summary>
        public Dictionary<string, object> Parameters { get; set; }

        /// <summary>
        /// Stack برای back navigation
        /// </summary>
        public Stack<(string Route, NavigationParameters? Parameters)> BackStack { get; set; } = new();

        /// <summary>
        /// Stack برای forward navigation
        /// </summary>
        public Stack<(string Route, NavigationParameters? Parameters)> ForwardStack { get; set; } = new();

        /// <summary>
        /// دریافت breadcrumb کامل
        /// </summary>
        public string GetBreadcrumb()
        {
            var parts = new List<string>();

            if (!string.IsNullOrEmpty(Brand))
                parts.Add(Brand.ToUpper());

            if (!string.IsNullOrEmpty(System))
                parts.Add(System.ToUpper());

            if (!string.IsNullOrEmpty(Module))
                parts.Add(Module.ToUpper());

            if (!string.IsNullOrEmpty(Operation))
                parts.Add(Operation.ToUpper());

            return string.Join(" > ", parts);
        }
    }

    /// <summary>
    /// آیتم ناوبری (Favorite, Recent)
    /// </summary>
    public class NavigationItem
    {
        /// <summary>
        /// آدرس Route
        /// </summary>
        public string Route { get; set; } = string.Empty;

        /// <summary>
        /// نام نمایشی
        /// </summary>
        public string DisplayName { get; set; } = string.Empty;

        /// <summary>
        /// آیکون (optional)
        /// </summary>
        public string? Icon { get; set; }

        /// <summary>
        /// زمان استفاده آخر
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// توضیحات (optional)
        /// </summary>
        public string? Description { get; set; }
    }

    /// <summary>
    /// رخداد ناوبری اتمام یافته
    /// </summary>
    public class NavigatedEventArgs : EventArgs
    {
        /// <summary>
        /// Route قبلی
        /// </summary>
        public string FromRoute { get; set; }

        /// <summary>
        /// Route جدید
        /// </summary>
        public string ToRoute { get; set; }

        /// <summary>
        /// وضعیت ناوبری
        /// </summary>
        public NavigationState State { get; set; }

        public NavigatedEventArgs(string fromRoute, string toRoute, NavigationState state)
        {
            FromRoute = fromRoute;
            ToRoute = toRoute;
            State = state;
        }
    }

    /// <summary>
    /// رخداد شکست ناوبری
    /// </summary>
    public class NavigationFailedEventArgs : EventArgs
    {
        /// <summary>
        /// Route هدف
        /// </summary>
        public string Route { get; set; }

        /// <summary>
        /// خطای کرده
        /// </summary>
        public Exception Exception { get; set; }

        public NavigationFailedEventArgs(string route, Exception exception)
        {
            Route = route;
            Exception = exception;
        }
    }
}
