/*
 * Holds an app event's name and its parameters as a hashtable.
 */
using UnityEngine;
using System.Collections;
using Muneris.AppEvent;


public class AppEventParams
{
    public string name;
    public System.Collections.Hashtable param;
}
