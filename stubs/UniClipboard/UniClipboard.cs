// Stand-in for the UniClipboard plug-in: the clipboard is a string kept in memory.
public class UniClipboard
{
    private static string _text = "";

    public static void SetText(string text)
    {
        _text = text;
    }

    public static string GetText()
    {
        return _text;
    }
}
