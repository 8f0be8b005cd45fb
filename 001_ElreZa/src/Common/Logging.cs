/*
 * Writes server log entries through Microsoft.Extensions.Logging in two shapes. The public helpers
 * only choose a level and whether an exception goes along, then pass the call to Record or
 * Message. Record wraps the event id and arguments in a DiagnosticRecord, which is rendered as a
 * marker plus JSON. Message wraps a format and its values in a FormattedMessage that structured
 * providers can read by position. Both skip all work when the logger is null or the level is off.
 * The scope helpers attach an event id or subject to entries written inside the returned
 * disposable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;

/// <summary>
/// Value pairing a timestamp, an event code and argument values; of these, only the payload appears
/// in the text from ToString.
/// </summary>
public struct DiagnosticRecord
{
    /// <summary>
    /// Marca que tiene cada llamada que tenga este formato de log
    /// </summary>
    public const string DiagnosticMarker = "#TKXDIAG#";

    /// <summary>
    /// Separador de valores entre campos en el formato log
    /// </summary>
    public const string Separator = "\t";

    /// <summary>
    /// Momento de la llamada
    /// </summary>
    public DateTime Timestamp { get; }

    /// <summary>
    /// Codigo del método que se proporciona al hacer la llamada
    /// </summary>
    public int Code { get; }

    /// <summary>
    /// Valores que recibe el método llamado
    /// </summary>
    public object[] Payload { get; }

    public DiagnosticRecord(DateTime timestamp, int code, object[] payload)
    {
        Timestamp = timestamp;
        Code = code;
        Payload = payload;
    }
    /// <summary>
    /// Gives the marker, a tab, then the payload as JSON with null-valued object properties left
    /// out. For a null or empty payload, or when serialization throws, the result is just the
    /// marker and tab.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("#TKXDIAG#").Append("\t");

        if (this.Payload != null && this.Payload.Length > 0)
        {
            try
            {
                string json = JsonConvert.SerializeObject(this.Payload, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
                sb.Append(json);
            }
            catch (Exception) { }
        }

        return sb.ToString();
    }
}

/// <summary>
/// Escribe los registros del servidor: un código de evento y sus valores (DiagnosticRecord),
/// o un mensaje con formato para los registros que ve el administrador
/// </summary>
public static class LogHelper
{
    /// <summary>
    /// Reloj de los registros
    /// </summary>
    public static IExpirable Instance { get; set; }

    /// <summary>
    /// Clave del formato del mensaje entre los valores de un registro (la de Microsoft.Extensions.Logging)
    /// </summary>
    public const string OriginalFormatKey = "{OriginalFormat}";

    /// <summary>
    /// Mensaje con formato: sus valores por posición y, al final, el formato
    /// </summary>
    public class FormattedMessage : IReadOnlyList<KeyValuePair<string, object>>
    {
        /// <summary>
        /// Kept unformatted so providers can read the template and values apart; formatting happens
        /// only in ToString.
        /// </summary>
        private readonly string format;
        private readonly object[] values;

        public FormattedMessage(string format, object[] values)
        {
            this.format = format;
            // A null values array becomes empty, so Count is 1 and the only pair is the format.
            this.values = values ?? Array.Empty<object>();
        }

        public int Count => values.Length + 1;

        /// <summary>
        /// Indexes below values.Length give positional keys "0", "1" and so on; any higher index
        /// gives the format pair. For example, "{0} of {1}" with [3, 7] yields ("0", 3), ("1", 7)
        /// and ("{OriginalFormat}", "{0} of {1}").
        /// </summary>
        public KeyValuePair<string, object> this[int index] => index < values.Length
            ? new KeyValuePair<string, object>(index.ToString(), values[index])
            : new KeyValuePair<string, object>(OriginalFormatKey, format);

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            // Placeholders must be numeric indexes into values; for the example above this gives
            // "3 of 7", and a placeholder beyond the values throws FormatException.
            return string.Format(format, values);
        }
    }

    /// <summary>
    /// Ámbito que marca una operación del servidor
    /// </summary>
    public class MarkerScope
    {
        public MarkerScope(EventId eventId)
        {
            EventId = eventId;
        }

        public EventId EventId { get; }

        public override string ToString()
        {
            return EventId.ToString();
        }
    }

    public static IDisposable BeginScope(ILogger logger, EventId eventId)
    {
        // The EventId itself becomes the scope state, unlike BeginOperation, which wraps it in a
        // MarkerScope.
        return logger.BeginScope(eventId);
    }

    public static IDisposable BeginOperation(ILogger logger, EventId eventId)
    {
        return logger.BeginScope(new MarkerScope(eventId));
    }

    public static void Log(ILogger logger, EventId eventId, params object[] args)
    {
        // Log, Write, LogEvent and Debug all write a DiagnosticRecord at Debug level with no
        // exception.
        Record(logger, LogLevel.Debug, eventId, null, args);
    }

    public static void Write(ILogger logger, EventId eventId, params object[] args)
    {
        Record(logger, LogLevel.Debug, eventId, null, args);
    }

    public static void LogEvent(ILogger logger, EventId eventId, params object[] args)
    {
        Record(logger, LogLevel.Debug, eventId, null, args);
    }

    public static void Trace(ILogger logger, EventId eventId, params object[] args)
    {
        Record(logger, LogLevel.Trace, eventId, null, args);
    }

    public static void Debug(ILogger logger, EventId eventId, params object[] args)
    {
        Record(logger, LogLevel.Debug, eventId, null, args);
    }

    public static void DebugException(ILogger logger, Exception exception, EventId eventId, params object[] args)
    {
        Record(logger, LogLevel.Debug, eventId, exception, args);
    }

    public static void LogInformation(ILogger logger, EventId eventId, params object[] args)
    {
        Record(logger, LogLevel.Information, eventId, null, args);
    }

    public static void WriteInformation(ILogger logger, EventId eventId, params object[] args)
    {
        Record(logger, LogLevel.Information, eventId, null, args);
    }

    public static void LogError(ILogger logger, Exception exception, EventId eventId, params object[] args)
    {
        Record(logger, LogLevel.Error, eventId, exception, args);
    }

    public static void Info(ILogger logger, EventId eventId, string format, params object[] args)
    {
        Message(logger, LogLevel.Information, eventId, format, args);
    }

    public static void Information(ILogger logger, EventId eventId, string format, params object[] args)
    {
        Message(logger, LogLevel.Information, eventId, format, args);
    }

    public static void LogMessage(ILogger logger, EventId eventId, string format, params object[] args)
    {
        Message(logger, LogLevel.Information, eventId, format, args);
    }

    public static void Warning(ILogger logger, EventId eventId, string format, params object[] args)
    {
        Message(logger, LogLevel.Warning, eventId, format, args);
    }

    /// <summary>
    /// The subject scope covers just this one warning and is disposed right after it.
    /// </summary>
    public static void WarningFor(ILogger logger, EventId eventId, OptionalString subject, string format, params object[] args)
    {
        using (logger.BeginScope(subject.Text))
        {
            Message(logger, LogLevel.Warning, eventId, format, args);
        }
    }

    private static void Record(ILogger logger, LogLevel level, EventId eventId, Exception exception, object[] args)
    {
        // Checks first, so no record is built and no arguments are serialized when nothing would
        // be written.
        if (logger == null || !logger.IsEnabled(level))
        {
            return;
        }
        // Uses the shared Instance clock when set, otherwise UTC now; the event id's number
        // becomes the record code.
        var record = new DiagnosticRecord(Instance?.CurrentTime ?? DateTime.UtcNow, eventId.Id, args);
        // The exception goes to the logger apart from the text; the formatter ignores it and
        // renders only the record.
        logger.Log(level, eventId, record, exception, (state, error) => state.ToString());
    }

    private static void Message(ILogger logger, LogLevel level, EventId eventId, string format, object[] args)
    {
        if (logger == null || !logger.IsEnabled(level))
        {
            return;
        }
        // The FormattedMessage itself is the state, so providers get the positional values and the
        // format, while the formatter supplies the formatted text.
        logger.Log(level, eventId, new FormattedMessage(format, args), null, (state, error) => state.ToString());
    }
}
