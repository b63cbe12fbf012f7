using System;

namespace LandaDex.CoreServices.State
{
    /// <summary>
    /// Dados do evento de mudança de estado
    /// </summary>
    public class StateChangedEventArgs : EventArgs
    {
        public StateChangeType ChangeType { get; }
        public object? OldValue { get; }
        public object? NewValue { get; }

        public StateChangedEventArgs(StateChangeType changeType, object? oldValue, object? newValue)
        {
            ChangeType = changeType;
            OldValue = oldValue;
            NewValue = newValue;
        }
    }
}
