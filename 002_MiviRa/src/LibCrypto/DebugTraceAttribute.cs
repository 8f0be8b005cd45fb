using System;
using System.Diagnostics;

[Conditional("DEBUG")]
public class DebugTraceAttribute : Attribute
{
	private readonly string traceName;

	private readonly object[] traceArgs;

	public string TraceName => traceName;

	public object[] TraceArgs => traceArgs;

	public DebugTraceAttribute(string name, params object[] args)
	{
		traceName = name;
		traceArgs = args;
	}
}
