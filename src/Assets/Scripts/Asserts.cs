/*
 * Runtime checks that throw a plain Exception prefixed "Assertion failed" or "Reached unreachable
 * code"; True and NotNull use CallerArgumentExpression, so the source text of the checked argument
 * is filled in for them.
 */
using System;
using System.Runtime.CompilerServices;

public static class Asserts
{
    public static void True(bool condition, string message = null, [CallerArgumentExpression("condition")] string expression = null)
    {
        if (!condition)
        {
            // An explicit message wins; otherwise the captured expression text, such as "count >
            // 0", is reported.
            throw new Exception($"Assertion failed: {message ?? expression}");
        }
    }

    public static void NotNull(object value, [CallerArgumentExpression("value")] string expression = null)
    {
        if (value == null)
        {
            throw new Exception($"Assertion failed: {expression} is null");
        }
    }

    public static void Fail(string message)
    {
        throw new Exception($"Assertion failed: {message}");
    }

    public static void Unreachable(string message = null)
    {
        throw new Exception(message == null ? "Reached unreachable code" : $"Reached unreachable code: {message}");
    }
}
