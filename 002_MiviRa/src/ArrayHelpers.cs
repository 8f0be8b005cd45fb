/// <summary>
/// Compares, joins and resizes arrays of any element type. Each method stands alone and shares no
/// state. Concat treats a null side as empty and always returns a new array.
/// </summary>
public static class ArrayHelpers
{
    public static bool ArraysEqual<T>(T[] a, T[] b)
    {
        if (a == null)
        {
            return b == null;
        }

        if (b == null)
        {
            return false;
        }

        if (a.Length != b.Length)
        {
            return false;
        }

        for (int i = 0; i < a.Length; i++)
        {
            // object.Equals treats two nulls as equal and otherwise calls the element's Equals
            // override, boxing value types.
            if (!object.Equals(a[i], b[i]))
            {
                return false;
            }
        }

        return true;
    }

    public static T[] Concat<T>(T[] a, T[] b)
    {
        int firstLength = a != null ? a.Length : 0;
        int secondLength = b != null ? b.Length : 0;
        T[] result = new T[firstLength + secondLength];

        if (a != null)
        {
            a.CopyTo(result, 0);
        }

        if (b != null)
        {
            b.CopyTo(result, firstLength);
        }

        return result;
    }

    public static T[] Resize<T>(this T[] array, int newSize)
    {
        // Array.Resize allocates a new array, so the caller's variable still points to the old one
        // and only the returned array has the new size.
        System.Array.Resize(ref array, newSize);
        return array;
    }
}
