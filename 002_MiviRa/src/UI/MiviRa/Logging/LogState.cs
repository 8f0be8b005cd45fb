/*
 * Wraps an EventId as a scope state; ScopedLogger.HasScopes looks for this type among the open
 * scopes.
 */
using Microsoft.Extensions.Logging;

public static partial class LogState
{
    /// <summary>Scope state carrying an event id</summary>
    public struct EventIdState
    {
        private readonly EventId eventId;

        public EventIdState(EventId eventId)
        {
            this.eventId = eventId;
        }

        public readonly EventId EventId => eventId;

        public override string ToString()
        {
            // Gives the event id text that FormatScopes joins with '>'.
            return string.Concat("", EventId.ToString());
        }
    }
}
