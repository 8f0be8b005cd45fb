/// <summary>
/// Holds two mutable int fields, both zero by default.
/// </summary>
internal struct IndexPair
{
    public int FirstValue;

    public int SecondValue;
}
