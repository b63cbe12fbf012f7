using System;
using System.Diagnostics;

namespace LandaDex.CoreServices
{
    /// <summary>
    /// Sistema de logging detalhado para debug
    /// </summary>
    public static class DebugLogger
    {
        /// <summary>
        /// Because of Conditional, calls to this method and the others marked with it are dropped
        /// at compile time unless the calling code defines ENABLE_LOGGING. Their arguments,
        /// including interpolated strings, are then never evaluated. Even when the symbol is
        /// defined, the bodies do nothing.
        /// </summary>
        [Conditional("ENABLE_LOGGING")]
        public static void Log(string message, [System.Runtime.CompilerServices.CallerMemberName] string memberName = "",
                              [System.Runtime.CompilerServices.CallerFilePath] string filePath = "",
                              [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0)
        {
            // Implementação vazia para evitar ruído no console/log
        }

        [Conditional("ENABLE_LOGGING")]
        public static void Info(string message)
        {
            // Implementação vazia para evitar ruído no console/log
        }

        [Conditional("ENABLE_LOGGING")]
        public static void Error(string message, Exception ex = null)
        {
            // Implementação vazia para evitar ruído no console/log
        }

        [Conditional("ENABLE_LOGGING")]
        public static void Warning(string message)
        {
            // Implementação vazia para evitar ruído no console/log
        }

        [Conditional("ENABLE_LOGGING")]
        public static void Success(string message)
        {
            // Implementação vazia para evitar ruído no console/log
        }

        /// <summary>
        /// The compiler fills memberName, filePath and lineNumber at each call site, so callers
        /// should not pass them.
        /// </summary>
        [Conditional("ENABLE_LOGGING")]
        public static void Enter([System.Runtime.CompilerServices.CallerMemberName] string memberName = "",
                                [System.Runtime.CompilerServices.CallerFilePath] string filePath = "",
                                [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0)
        {
            // Implementação vazia para evitar ruído no console/log
        }

        [Conditional("ENABLE_LOGGING")]
        public static void Exit([System.Runtime.CompilerServices.CallerMemberName] string memberName = "",
                               [System.Runtime.CompilerServices.CallerFilePath] string filePath = "",
                               [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0)
        {
            // Implementação vazia para evitar ruído no console/log
        }

        [Conditional("ENABLE_LOGGING")]
        public static void Request(string method, string url, string body = null)
        {
            // Implementação vazia para evitar ruído no console/log
        }

        [Conditional("ENABLE_LOGGING")]
        public static void Response(int statusCode, string body = null)
        {
            // Implementação vazia para evitar ruído no console/log
        }

        [Conditional("ENABLE_LOGGING")]
        public static void Navigation(string from, string to, string parameters = null)
        {
            // Implementação vazia para evitar ruído no console/log
        }

        [Conditional("ENABLE_LOGGING")]
        public static void State(string property, object oldValue, object newValue)
        {
            // Implementação vazia para evitar ruído no console/log
        }

        [Conditional("ENABLE_LOGGING")]
        public static void Validation(string field, bool isValid, string error = null)
        {
            // Implementação vazia para evitar ruído no console/log
        }

        [Conditional("ENABLE_LOGGING")]
        public static void Timer(string operation, TimeSpan elapsed)
        {
            // Implementação vazia para evitar ruído no console/log
        }

        [Conditional("ENABLE_LOGGING")]
        public static void Separator()
        {
            // Implementação vazia para evitar ruído no console/log
        }

        // Logs que sobrevivem em produção (erros críticos de infra/inicialização)
        public static void Critical(string message)
        {
            // Critical and CriticalError have no Conditional attribute. They are the only methods
            // here that run in every build, and they write to standard output.
            Console.WriteLine($"[CRITICAL] {message}");
        }

        public static void CriticalError(string message, Exception ex = null)
        {
            // Only the exception message is written. The stack trace and inner exceptions are not.
            Console.WriteLine($"[CRITICAL ERROR] {message}");
            // With a null exception only the first line is written.
            if (ex != null)
                Console.WriteLine($"[CRITICAL ERROR] Exception: {ex.Message}");
        }
    }
}
