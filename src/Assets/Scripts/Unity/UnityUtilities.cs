/*
 * Small Unity helpers: a platform check for saving, a ray-plane intersection, rectangle arithmetic
 * (bounding union, vertical mirroring, growing) and RectTransform size setters that keep the
 * current anchors.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class UnityUtilities
{
    public static bool PlatformSupportsSaving()
    {
        // Saving is reported as unsupported on WebGL and Android players and as supported on every
        // other platform.
        return Application.platform != RuntimePlatform.WebGLPlayer && Application.platform != RuntimePlatform.Android;
    }

    public static Vector3 RayPlaneIntersection(Ray ray, Vector3 planePoint, Vector3 planeNormal)
    {
        var denominator = Dot(ray.direction, planeNormal);
        // A ray almost parallel to the plane has no usable hit, so its origin is returned rather
        // than dividing by a near-zero value.
        if (Mathf.Abs(denominator) < 1e-6f)
        {
            return ray.origin;
        }

        // A ray from (0,5,0) pointing (0,-1,0) against the plane y=0 with normal (0,1,0) gives -5
        // / -1 = 5, hitting (0,0,0). A hit behind the origin gives a negative distance and is
        // still returned.
        var distance = Dot(planePoint - ray.origin, planeNormal) / denominator;
        return ray.origin + ray.direction * distance;
    }

    private static float Dot(Vector3 a, Vector3 b)
    {
        return a.x * b.x + a.y * b.y + a.z * b.z;
    }

    public static Rect GetCombinedRect(params Rect[] rects)
    {
        return GetCombinedRect((IEnumerable<Rect>)rects);
    }

    public static Rect GetCombinedRect(IEnumerable<Rect> rects)
    {
        // The input is read into a list once, so the four passes don't enumerate it again; an
        // empty input makes Min throw.
        var list = rects.ToList();
        var xMin = list.Min(r => r.xMin);
        var yMin = list.Min(r => r.yMin);
        return new Rect(xMin, yMin, list.Max(r => r.xMax) - xMin, list.Max(r => r.yMax) - yMin);
    }

    public static Rect MirrorRectVerticallyInSpace(Rect rect, Rect space)
    {
        // Keeps x and size and reflects the rect about the middle of the space: with a space from
        // y 0 to 10, a rect spanning 1 to 3 moves to 7 to 9.
        return new Rect(rect.x, space.yMin + space.yMax - rect.yMax, rect.width, rect.height);
    }

    public static Rect OffsetRectSides(Rect rect, float offset)
    {
        // Each side moves out by the offset, or in when it is negative: a width of 10 with offset
        // 2 becomes 14.
        return new Rect(rect.x - offset, rect.y - offset, rect.width + offset * 2, rect.height + offset * 2);
    }

    public static void SetWidth(this RectTransform rectTransform, float width)
    {
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
    }

    public static void SetHeight(this RectTransform rectTransform, float height)
    {
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }
}
