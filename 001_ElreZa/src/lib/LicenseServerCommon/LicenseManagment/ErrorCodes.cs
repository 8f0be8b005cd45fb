public struct OptionalString
{
    private readonly string text;
    public static OptionalString Empty = new OptionalString(null);

    public readonly string Text => text;
    public OptionalString(string text)
    {
        this.text = text;
    }
}
