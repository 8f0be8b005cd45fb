/*
 * Registers the code-pages encoding provider at most once per process, so legacy code-page
 * encodings can be fetched by number or name.
 */
using System.Text;

public static class EncodingInitializer
{
    private static readonly object syncRoot = new object();
    private static bool registered;

    public static void RegisterCodePages()
    {
        if (registered)
        {
            return;
        }

        lock (syncRoot)
        {
            // The second check inside the lock stops two racing threads from both registering.
            if (!registered)
            {
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                registered = true;
            }
        }
    }
}
