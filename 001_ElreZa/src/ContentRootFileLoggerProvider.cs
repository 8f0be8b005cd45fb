/*
 * Keeps a configuration store and a sink supplied by the caller and exposes them through the
 * Config and Sink properties.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Runtime.Versioning;
using System.Data.Common;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration.Json;

public class LoggerProvider : ILoggerProvider, IDisposable
{

    private readonly ConfigStore _config;
    private readonly IExpirable _sink;

    public LoggerProvider(ConfigStore config, IExpirable sink)
    {
        _config = config;
        _sink = sink;
    }

    public ConfigStore Config => _config;

    public IExpirable Sink => _sink;

    public ILogger CreateLogger(string categoryName)
    {
        // The category name is not used, and each call builds a new EventLogger bound to this
        // provider instance.
        return new EventLogger(this);
    }

    /// <summary>
    /// Dispose method called from ILoggerProvider.
    /// </summary>
    public void Dispose()
    {
    }

}
