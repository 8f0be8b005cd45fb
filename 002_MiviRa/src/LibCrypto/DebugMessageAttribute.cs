public class DebugMessageAttribute : DebugTraceAttribute
{
	private readonly string message;

	public string Message => message;

	public DebugMessageAttribute(string name, string text)
		: base(name)
	{
		message = text;
	}

	public DebugMessageAttribute(string name)
		: base(name)
	{
	}
}
