using UnityEngine;

public static class Interpolation
{
    public static float EaseOutCubic(float t)
    {
        return 1f - Mathf.Pow(1f - t, 3f);
    }

    public static float EaseInOutCubic(float t)
    {
        return t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
    }

    public static float EaseOutQuintic(float t)
    {
        return 1f - Mathf.Pow(1f - t, 5f);
    }
}
