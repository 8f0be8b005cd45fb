/// <summary>
/// Mutable text container; HasText is false for null or empty text.
/// </summary>
public class TextHolder
{
	private string text;

	public string Text
	{
		get => this.text;
		set => this.text = value;
	}

	public bool HasText => !string.IsNullOrEmpty(Text);

	public TextHolder()
	{
	}
}
