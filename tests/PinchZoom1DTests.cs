/*
 * Checks PinchZoom1D's line intersection for both crossing and parallel lines.
 */
using UnityEngine;
using Xunit;

// The tests share the stand-in's one scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PinchZoom1DTests
{
    [Fact]
    public void CrossingLinesMeetAndParallelLinesAreNotFound()
    {
        PinchZoom1D pinch = new PinchZoom1D();

        // Lines y = x and y = 4 - x meet at (2,2).
        Vector2 meet = pinch.GetIntersectionPointCoordinates(new Vector2(0f, 0f), new Vector2(2f, 2f), new Vector2(0f, 4f), new Vector2(1f, 3f), out bool found);
        Assert.True(found);
        // Precision 4 compares to four decimal places.
        Assert.Equal(2f, meet.x, 4);
        Assert.Equal(2f, meet.y, 4);

        // Both slopes are 1, so only the flag is checked.
        pinch.GetIntersectionPointCoordinates(new Vector2(0f, 0f), new Vector2(1f, 1f), new Vector2(0f, 1f), new Vector2(1f, 2f), out found);
        Assert.False(found);
    }
}
