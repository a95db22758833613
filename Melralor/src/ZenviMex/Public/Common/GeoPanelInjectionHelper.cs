/*
 * Static, settable factory for obtaining an IGeoPanel; it stays null until assigned.
 */
using System;

namespace ZenviMex.Public.Common
{
    public class GeoPanelInjectionHelper
    {
        public static Func<IGeoPanel> GeoPanel { get; set; }
    }
}
