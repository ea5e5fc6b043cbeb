/*
 * Forwards analytics events to MunerisController.Report only when that controller exists and is
 * enabled and the static enabled flag is true.
 */
using UnityEngine;
using System.Collections;

public class FlurryController
{
    public static bool enabled = true;
    public static void LogEvent(string eventName)
    {
        if (MunerisController.GetInstance() != null && MunerisController.GetInstance().enabled && enabled)
        {
            MunerisController.GetInstance().Report(eventName);
        }
    }

    public static void LogEvent(string eventName, string key, string param)
    {
        if (MunerisController.GetInstance() != null)
        {
            // The one key and value are wrapped in a Hashtable, the form the parameter overload of
            // Report takes.
            Hashtable ht = new Hashtable();
            ht.Add(key, param);
            if (MunerisController.GetInstance().enabled && enabled)
            {
                MunerisController.GetInstance().Report(eventName, ht);
            }
        }
    }
}
