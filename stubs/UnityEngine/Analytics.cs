// Stand-in for the Unity Analytics SDK (an outside service, not rebuilt): once started, it prints
// each custom event with its name and parameters instead of sending it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Cloud.Analytics
{
    public static class UnityAnalytics
    {
        private static bool started;

        public static void StartSDK(string appId)
        {
            started = true;
            Console.WriteLine("Analytics: started");
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            if (started)
            {
                Console.WriteLine("Analytics: " + customEventName + " {" + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) + "}");
            }
        }
    }
}
