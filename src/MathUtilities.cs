/*
 * Heading math on a flat plane, plus conversions between the XZ plane of a Vector3 and a Vector2.
 */
using UnityEngine;

public static class MathUtilities
{
    public static float CalculateHeading(Vector2 from, Vector2 to)
    {
        return CalculateHeading(to - from);
    }

    public static float CalculateHeading(Vector2 delta)
    {
        // Atan2 gives the angle counterclockwise from +x, in degrees between -180 and 180.
        var angleDeg = Mathf.Atan2(delta.y, delta.x) * 180.0f / Mathf.PI;
        var normalizedDeg = Mathf.Repeat(angleDeg + 270.0f, 360.0f);
        // The result is a clockwise angle from +y: (1,0) gives 90, (-1,0) gives 270, and (0,1)
        // gives 360 rather than 0.
        return 360.0f - normalizedDeg;
    }

    public static Vector2 ToFlatVec2(this Vector3 vec3)
    {
        // Drops the height and maps world z to the Vector2 y.
        return new Vector2(vec3.x, vec3.z);
    }

    public static Vector3 FromFlatVec2(this Vector2 vec2)
    {
        return new Vector3(vec2.x, 0.0f, vec2.y);
    }
}
