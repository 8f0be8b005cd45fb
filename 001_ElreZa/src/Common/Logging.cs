using System;
using System.Text;
using Newtonsoft.Json;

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
