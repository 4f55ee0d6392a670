/// <summary>
/// Easing curves mapping progress t from 0..1 to 0..1, each giving 0 at t=0 and 1 at t=1;
/// EaseInOutCubic's two halves meet at 0.5 when t=0.5.
/// </summary>
public static class Interpolation
{
    public static float EaseOutCubic(float t)
    {
        float u = 1f - t;
        return 1f - u * u * u;
    }

    public static float EaseInOutCubic(float t)
    {
        if (t < 0.5f)
        {
            return 4f * t * t * t;
        }

        float u = -2f * t + 2f;
        return 1f - u * u * u / 2f;
    }

    public static float EaseOutQuintic(float t)
    {
        float u = 1f - t;
        return 1f - u * u * u * u * u;
    }
}
