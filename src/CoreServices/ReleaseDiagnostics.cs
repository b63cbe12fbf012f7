using System;

namespace LandaDex.CoreServices
{
    /// <summary>
    /// Diagnósticos de execução, escritos no DebugLogger
    /// </summary>
    public static class ReleaseDiagnostics
    {
        public static void Separator(string title)
        {
            DebugLogger.Separator();
            DebugLogger.Log(title);
        }

        public static void Log(string message) => DebugLogger.Log(message);

        public static void Success(string message) => DebugLogger.Success(message);

        public static void Warning(string message) => DebugLogger.Warning(message);

        public static void Error(string message, Exception? ex = null) => DebugLogger.Error(message, ex);

        public static void HttpRequest(string method, string url) => DebugLogger.Request(method, url);

        public static void HttpResponse(int statusCode, string? body) => DebugLogger.Response(statusCode, body);

        public static void Count(string label, int count) => DebugLogger.Log($"{label}: {count}");
    }
}
