using System;
using System.Diagnostics;

namespace LandaDex.CoreServices
{
    /// <summary>
    /// Mede o tempo de uma operação e de seus passos, escrevendo no DebugLogger
    /// </summary>
    public static class PerformanceProfiler
    {
        public static Scope Start(string operation, bool logStart = false)
        {
            if (logStart)
                DebugLogger.Log($"Inicio: {operation}");
            return new Scope(operation);
        }

        public sealed class Scope : IDisposable
        {
            private readonly string _operation;
            private readonly Stopwatch _stopwatch = Stopwatch.StartNew();

            internal Scope(string operation) => _operation = operation;

            public void Checkpoint(string label) => DebugLogger.Timer($"{_operation} - {label}", _stopwatch.Elapsed);

            public void Dispose() => DebugLogger.Timer(_operation, _stopwatch.Elapsed);
        }
    }
}
