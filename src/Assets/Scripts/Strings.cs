/// <summary>
/// Shared credit and click tokens, padded for appending or prefixing numbers.
/// </summary>
public class Strings
{
	public static string CreditSymbol = " [cr]";
	public static string ClickSymbol = "[C] ";
}
