/*
 * Checks the triangle rasterizer without a window by filling a fresh Width by Height array with
 * black, drawing red, green and blue vertices into it, and sampling pixels. Every test draws
 * through Draw, reads pixels through At, and judges them with IsBlack or AssertNear, so each one
 * starts from an untouched canvas.
 */
using System;
using System.Numerics;
using Raylib_cs;
using Xunit;

namespace cs_render.Tests;

// RasterizeTri writes only into the array, so these tests need no window and no native raylib.
public class RasterizeTriTests
{
    private static readonly int Width = Program.Width;
    private static readonly int Height = Program.Height;

    // The vertices that Main draws: bottom-left, bottom-right, top-centre.
    private static readonly Vector2 A = new(0, Height - 1);
    private static readonly Vector2 B = new(Width - 1, Height - 1);
    private static readonly Vector2 C = new(Width / 2, 0);

    private static Color[] Draw(Vector2 a, Vector2 b, Vector2 c)
    {
        Color[] canvas = new Color[Width * Height];
        Array.Fill(canvas, Color.Black);
        Program.RasterizeTri(a, b, c, Color.Red, Color.Green, Color.Blue, canvas);
        return canvas;
    }

    /// <summary>
    /// The canvas is row-major, so pixel (3, 2) sits at index 2 * Width + 3.
    /// </summary>
    private static Color At(Color[] canvas, int x, int y) => canvas[y * Width + x];

    /// <summary>
    /// An undrawn pixel still holds the Color.Black fill, so the check includes its full alpha.
    /// </summary>
    private static bool IsBlack(Color color) =>
        color.R == 0 && color.G == 0 && color.B == 0 && color.A == 255;

    [Fact]
    public void MainTriangleCoversItsInsideAndLeavesTheCornersBlack()
    {
        Color[] canvas = Draw(A, B, C);

        Assert.False(IsBlack(At(canvas, Width / 2, Height / 2)));
        Assert.False(IsBlack(At(canvas, 100, Height - 10)));
        Assert.False(IsBlack(At(canvas, Width - 100, Height - 10)));
        Assert.True(IsBlack(At(canvas, 0, 0)));
        Assert.True(IsBlack(At(canvas, Width - 1, 0)));
        Assert.True(IsBlack(At(canvas, 100, 100)));
    }

    [Fact]
    public void EachCornerTakesItsOwnVertexColour()
    {
        Color[] canvas = Draw(A, B, C);

        // Each sample sits a few pixels inside its corner, so it lies within the triangle and
        // stays close enough to one vertex to match that colour within the tolerance.
        AssertNear(Color.Red, At(canvas, 2, Height - 3));
        AssertNear(Color.Green, At(canvas, Width - 4, Height - 3));
        AssertNear(Color.Blue, At(canvas, Width / 2, 2));
    }

    [Fact]
    public void OppositeWindingDrawsNothing()
    {
        // Swapping B and C reverses the winding, and the test expects every pixel to stay black.
        Color[] canvas = Draw(A, C, B);

        Assert.All(canvas, color => Assert.True(IsBlack(color)));
    }

    [Fact]
    public void VerticesOffTheCanvasDrawOnlyTheInCanvasPart()
    {
        // The bottom-left and top-centre canvas pixels fall inside this oversized triangle, while
        // the top-left corner is expected to stay black.
        Color[] canvas = Draw(new(-500, Height + 500), new(Width + 500, Height + 500), new(Width / 2, -500));

        Assert.False(IsBlack(At(canvas, 0, Height - 1)));
        Assert.False(IsBlack(At(canvas, Width / 2, 0)));
        Assert.True(IsBlack(At(canvas, 0, 0)));
    }

    private static void AssertNear(Color expected, Color actual)
    {
        // Only R, G and B are compared, so alpha may differ.
        const int tolerance = 4;
        Assert.True(
            Math.Abs(expected.R - actual.R) <= tolerance
                && Math.Abs(expected.G - actual.G) <= tolerance
                && Math.Abs(expected.B - actual.B) <= tolerance,
            $"expected about {expected}, got {actual}"
        );
    }
}
