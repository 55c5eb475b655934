/*
 * Wraps Unity logging so that a message is written only when a GameManager exists and its
 * DebugMode is at or above the level the call asks for, and then goes to both AndroidPlugin.Log
 * and the Unity console.
 */
using UnityEngine;

public class ZenrilorDebug
{
    public static void Log(object message)
    {
        Log(message, DebugMODE.DefaultDebug);
    }

    public static void Log(object message, DebugMODE debugMode)
    {
        // The check compares enum values, so a higher DebugMode also shows the messages of every
        // lower level; with no GameManager nothing is logged.
        if (GameManager.Me != null && GameManager.Me.DebugMode >= debugMode)
        {
            AndroidPlugin.Log(message.ToString());
            Debug.Log(message);
        }
    }

    public static void LogWarning(object message, DebugMODE debugMode)
    {
        if (GameManager.Me != null && GameManager.Me.DebugMode >= debugMode)
        {
            AndroidPlugin.Log(message.ToString());
            Debug.LogWarning(message);
        }
    }

    public static void LogError(object message)
    {
        LogError(message, DebugMODE.DefaultDebug);
    }

    public static void LogError(object message, DebugMODE debugMode)
    {
        if (GameManager.Me != null && GameManager.Me.DebugMode >= debugMode)
        {
            AndroidPlugin.Log(message.ToString());
            Debug.LogError(message);
        }
    }
}
