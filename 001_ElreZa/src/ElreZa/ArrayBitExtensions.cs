/// <summary>
/// Checks that index is below record.Flags and that count lies from 1 to record.Features[index].
/// </summary>
public static class ArrayBitExtensions
{
    public static bool IsWithinLimit(this ActivationRecord record, int index, int count)
    {
        if (index < 0 || index >= record.Flags)
        {
            return false;
        }

        return 1 <= count && count <= record.Features[index];
    }
}
