// Stand-in for iTween (PointOnPath only): a Catmull-Rom curve through the points,
// the end points doubled so the curve starts and ends on them.
using UnityEngine;

public class iTween
{
    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        int sections = path.Length - 1;
        if (sections < 1) return path[0];
        float t = percent < 0f ? 0f : (percent > 1f ? 1f : percent);
        int i = System.Math.Min((int)(t * sections), sections - 1);
        float u = t * sections - i;
        Vector3 a = path[System.Math.Max(i - 1, 0)], b = path[i], c = path[i + 1], d = path[System.Math.Min(i + 2, sections)];
        return new Vector3(Curve(a.x, b.x, c.x, d.x, u), Curve(a.y, b.y, c.y, d.y, u), Curve(a.z, b.z, c.z, d.z, u));
    }

    static float Curve(float a, float b, float c, float d, float u)
    {
        return 0.5f * (2f * b + (c - a) * u + (2f * a - 5f * b + 4f * c - d) * u * u + (3f * b - a - 3f * c + d) * u * u * u);
    }
}
