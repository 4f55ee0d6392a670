/// <summary>
/// Formats the receiver as a string.Format pattern with the given arguments.
/// </summary>
public static class StringExtensions
{
    public static string F(this string format, params object[] args)
    {
        return string.Format(format, args);
    }
}
