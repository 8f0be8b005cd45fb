/*
 * Describes a mail-sending notification rule by its SendMail type string plus sender, recipient,
 * subject and body values, which are filled when a stored rule's JSON is turned into this class.
 */
using Microsoft.Extensions.Logging;

using Newtonsoft.Json;


public class SendMailRule : NotificationRuleBase
{
	/// <summary>
	/// Exposed as RuleType and compared in ActionRuleStore.ParseRule to choose this class during
	/// deserialization.
	/// </summary>
	public const string SendMailType = "SendMail";

	private string sender;
	private string recipient;
	private string subject;
	private string body;

	public SendMailRule()
	{
	}

	public override string RuleType => SendMailType;

	public string Sender
	{
		get { return sender; }
		set { sender = value; }
	}

	public string Recipient
	{
		get { return recipient; }
		set { recipient = value; }
	}

	public string Subject
	{
		get { return subject; }
		set { subject = value; }
	}

	public string Body
	{
		get { return body; }
		set { body = value; }
	}

	public override void Notify(LogLevel eventType, int eventId, string logMessage)
	{
	}
}
