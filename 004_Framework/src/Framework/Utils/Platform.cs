namespace Framework.Utils
{
    public enum Platform
    {
        Editor,
        Windows
    }
}
