/*
 * Pins down the heading convention of MathUtilities, for a direction and for a from-to pair of
 * points, and the flat-vector conversions between XZ and XY.
 */
using UnityEngine;
using Xunit;

public class MathUtilitiesTests
{
    [Theory]
    [InlineData(0f, 1f, 360f)]
    [InlineData(1f, 0f, 90f)]
    [InlineData(0f, -1f, 180f)]
    [InlineData(0f, 0f, 90f)]
    public void HeadingIsClockwiseFromPlusY(float x, float y, float heading)
    {
        Assert.Equal(heading, MathUtilities.CalculateHeading(new Vector2(x, y)), 3);
        Assert.Equal(heading, MathUtilities.CalculateHeading(new Vector2(5f, 5f), new Vector2(5f + x, 5f + y)), 3);
    }

    [Fact]
    public void FlatVectorsMapXZToXYAndDropTheHeight()
    {
        Vector2 flat = new Vector3(1f, 2f, 3f).ToFlatVec2();
        Assert.Equal((1f, 3f), (flat.x, flat.y));
        Vector3 back = flat.FromFlatVec2();
        Assert.Equal((1f, 0f, 3f), (back.x, back.y, back.z));
    }
}
