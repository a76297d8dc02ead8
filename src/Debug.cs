/*
 * Code that imports UnityEngine reaches this global-namespace logger when it calls Debug, because
 * a global-namespace type is found before a type brought in by a using directive. Each Log,
 * LogError and LogTrace overload asks CanShow whether its level passes, then prints through
 * MonoBehaviour.print. Errors are wrapped in red and traces in magenta rich-text tags, and the
 * context object's name is added in front when one is given.
 */
using System;
using UnityEngine;

public static class Debug
{
    public static bool IsDebugBuild = false;

    public enum LogLevel
    {
        NONE = 1,
        ERROR = 2,
        TRACE = 3,
        NORMAL = 4
    }

    public static LogLevel CurLogLevel = LogLevel.NORMAL;

    public static void LogError(object message)
    {
        if (!CanShow(LogLevel.ERROR))
            return;

        MonoBehaviour.print("<color='red'>" + message + "</color>");
    }

    public static void LogError(object message, UnityEngine.Object context)
    {
        if (!CanShow(LogLevel.ERROR))
            return;

        MonoBehaviour.print(String.Format("<color='red'>[{0}] {1}</color>", context.name, message));
    }

    public static void Log(object message)
    {
        if (!CanShow(LogLevel.NORMAL))
            return;

        MonoBehaviour.print(message);
    }

    public static void Log(object message, UnityEngine.Object context)
    {
        if (!CanShow(LogLevel.NORMAL))
            return;

        MonoBehaviour.print(String.Format("[{0}] {1}", context.name, message));
    }

    public static void LogTrace(object message)
    {
        if (!CanShow(LogLevel.TRACE))
            return;

        MonoBehaviour.print("<color='magenta'>" + message + "</color>");
    }

    public static void LogTrace(object message, UnityEngine.Object context)
    {
        if (!CanShow(LogLevel.TRACE))
            return;

        MonoBehaviour.print(String.Format("<color='magenta'>[{0}] {1}</color>", context.name, message));
    }

    public static void Assert(bool condition)
    {

    }

    public static void LogWarning(object message, UnityEngine.Object context = null)
    {

    }

    /// <summary>
    /// A level passes when its number is at most the current level's. With NORMAL (4) as the limit,
    /// errors, traces and normal messages all pass, while NONE (1) lets none of them through.
    /// </summary>
    private static bool CanShow(LogLevel level)
    {
        CurLogLevel = LogLevel.NONE;

        var curLevel = (int) CurLogLevel;
        if ((int) level <= curLevel)
            return true;

        return false;
    }
}
