using System;
using System.Numerics;
using Raylib_cs;

namespace cs_render;

// Renderer:
// - Create a fully black image of width * height pixels (1024*1024)
// - Write to an array of color values which I then write directly to the
// screens buffer.
internal class Program
{
    public static readonly int Width = 1024;
    public static readonly int Height = 1024;

    public static readonly int FPS = 240;
    public static readonly float Timescale = 1;

    static void Main()
    {
        Raylib.InitWindow(Width, Height, "Hello, Raylib World!");
        Raylib.SetTargetFPS(FPS);

        Color[] canvas = new Color[Width * Height];
        Image img = Raylib.GenImageColor(Width, Height, Color.Black);
        Texture2D tex = Raylib.LoadTextureFromImage(img);

        Vector2 a = new(0, Height - 1);
        Vector2 b = new(Width - 1, Height - 1);
        Vector2 c = new(Width / 2, 0);

        while (!Raylib.WindowShouldClose())
        {
            float dt = 1f / FPS;
            dt += Timescale * dt;
            // The rasterizer only writes covered pixels, so the canvas is cleared every frame;
            // otherwise old pixels would remain.
            Array.Fill(canvas, Color.Black);

            Raylib.BeginDrawing();

            RasterizeTri(a, b, c, Color.Red, Color.Green, Color.Blue, canvas);

            // The texture must be updated from the canvas before it is drawn, and the text is
            // drawn after it so it sits on top.
            Raylib.UpdateTexture(tex, canvas);
            Raylib.DrawTexture(tex, 0, 0, Color.White);

            Raylib.DrawText(Raylib.GetFrameTime().ToString(), 5, 5, 24, Color.Lime);

            Raylib.EndDrawing();
        }

        Raylib.UnloadImage(img);
        Raylib.UnloadTexture(tex);
        Raylib.CloseWindow();
    }

    private static void Plot(Vector2 pos, Color color, Color[] buffer)
    {
        int x = (int)MathF.Round(pos.X);
        int y = (int)MathF.Round(pos.Y);
        // Coordinates outside the buffer are dropped silently instead of wrapping into the next
        // row.
        if (x < 0 || x >= Width || y < 0 || y >= Height)
        {
            return;
        }
        else
        {
            int xx = y * Width + x;
            // Using (x, y), we multiple the "full rows" we have by the width to skip rows.
            // Then we add the x to move into the row.
            //
            // If you have for example (0, 0) as your coordinate, it represents
            // the first pixel at 0... if you have (0, 1), it represents a full
            // row skip forwards... giving index Width
            buffer[xx] = color;
        }
    }

    private static void Plot(int x, int y, Color color, Color[] buffer)
    {
        if (x < 0 || x >= Width || y < 0 || y >= Height)
        {
            return;
        }
        else
        {
            int xx = y * Width + x;
            // Using (x, y), we multiple the "full rows" we have by the width to skip rows.
            // Then we add the x to move into the row.
            //
            // If you have for example (0, 0) as your coordinate, it represents
            // the first pixel at 0... if you have (0, 1), it represents a full
            // row skip forwards... giving index Width
            buffer[xx] = color;
        }
    }

    private static void PlotLine(Vector2 pos0, Vector2 pos1, Color color, Color[] buffer)
    {
        int x0 = (int)MathF.Round(pos0.X);
        int y0 = (int)MathF.Round(pos0.Y);

        int x1 = (int)MathF.Round(pos1.X);
        int y1 = (int)MathF.Round(pos1.Y);

        if (MathF.Abs(x1 - x0) > MathF.Abs(y1 - y0))
        {
            PlotLineH(x0, y0, x1, y1, color, buffer);
        }
        else
        {
            PlotLineV(x0, y0, x1, y1, color, buffer);
        }
    }

    private static void PlotLine(int x0, int y0, int x1, int y1, Color color, Color[] buffer)
    {
        // The longer axis drives the loop so that every step plots exactly one pixel without gaps.
        if (MathF.Abs(x1 - x0) > MathF.Abs(y1 - y0))
        {
            PlotLineH(x0, y0, x1, y1, color, buffer);
        }
        else
        {
            PlotLineV(x0, y0, x1, y1, color, buffer);
        }
    }

    private static void PlotLineH(
        int x0,
        int y0,
        int x1,
        int y1,
        Color color,
        Color[] buffer
    )
    {
        // Swapping the endpoints makes x always increase; the sign of the slope is carried in yi
        // instead.
        if (x0 > x1)
        {
            int temp = x1;
            x1 = x0;
            x0 = temp;

            int temp1 = y1;
            y1 = y0;
            y0 = temp1;
        }

        int dx = x1 - x0;
        int dy = y1 - y0;
        int yi = 1;
        if (dy < 0)
        {
            yi = -1;
            dy = -dy;
        }

        if (dx != 0)
        {
            int y = y0;

            // Bresenham decision value: a non-negative value means the true line has passed the
            // pixel midpoint, so y steps once. Only integers are used.
            int bigD = 2 * dy - dx;

            for (int x = 0; x < dx + 1; x++)
            {
                Plot(x0 + x, y, color, buffer);

                if (bigD >= 0)
                {
                    y = y + yi;
                    bigD -= 2 * dx;
                }

                // Increments every iteration
                bigD += 2 * dy;
            }
        }
    }

    private static void PlotLineV(
        int x0,
        int y0,
        int x1,
        int y1,
        Color color,
        Color[] buffer
    )
    {
        // Swapping the endpoints makes y always increase; the direction along x is carried in xi.
        if (y0 > y1)
        {
            int temp = x1;
            x1 = x0;
            x0 = temp;

            int temp1 = y1;
            y1 = y0;
            y0 = temp1;
        }

        int dx = x1 - x0;
        int dy = y1 - y0;
        int xi = 1;
        if (dx < 0)
        {
            xi = -1;
            dx = -dx;
        }

        // For each increment along the y line, increment along the x line...
        if (dy != 0)
        {
            int x = x0;

            int bigD = 2 * dx - dy;

            for (int y = 0; y < dy + 1; y++)
            {
                // Plot a pixel down the y axis (start going up or down):
                Plot(x, y0 + y, color, buffer);

                if (bigD >= 0)
                {
                    x = x + xi;
                    bigD -= 2 * dy;
                }

                bigD += 2 * dx;
            }
        }
    }

    internal static void RasterizeTri(
        Vector2 a,
        Vector2 b,
        Vector2 c,
        Color colorA,
        Color colorB,
        Color colorC,
        Color[] buffer
    )
    {
        // The bounding box is clamped to the buffer so off-screen vertices cost no work. The loops
        // below treat right and bottom as exclusive, so they lie one past the last covered column
        // and row, which is why Width and Height are valid clamp limits.
        int left = Math.Clamp((int)MathF.Floor(MathF.Min(a.X, MathF.Min(b.X, c.X))), 0, Width);
        int right = Math.Clamp((int)MathF.Floor(MathF.Max(a.X, MathF.Max(b.X, c.X)) + 1), 0, Width);
        int top = Math.Clamp((int)MathF.Floor(MathF.Min(a.Y, MathF.Min(b.Y, c.Y))), 0, Height);
        int bottom = Math.Clamp((int)MathF.Floor(MathF.Max(a.Y, MathF.Max(b.Y, c.Y)) + 1), 0, Height);
        float f0dy = -(b.Y - a.Y);
        float f1dy = -(c.Y - b.Y);
        float f2dy = -(a.Y - c.Y);
        float f0dx = b.X - a.X;
        float f1dx = c.X - b.X;
        float f2dx = a.X - c.X;
        // Each edge function is dy*x + dx*y + c and is zero on its edge. The constant is chosen so
        // that f0 is zero at a and b, f1 at b and c, and f2 at c and a.
        float f0c = -f0dx * a.Y - f0dy * a.X;
        float f1c = -f1dx * b.Y - f1dy * b.X;
        float f2c = -f2dx * c.Y - f2dy * c.X;
        float f0 = f0dy * left + f0dx * top + f0c;
        float f1 = f1dy * left + f1dx * top + f1c;
        float f2 = f2dy * left + f2dx * top + f2c;
        // The three dy terms sum to zero, and so do the three dx terms. So f0 + f1 + f2 is the
        // same at every pixel: twice the signed triangle area. For the triangle drawn in Main it
        // is -1023 * 1023 = -1046529, so invArea holds the reciprocal, about -9.6e-7.
        float invArea = 1f / (f0 + f1 + f2);
        // The colours are pre-scaled by the reciprocal area so the per-pixel blend needs only
        // additions. A colour pairs with the edge opposite its vertex: colorA with f1, colorB with
        // f2, colorC with f0. At vertex a, f1 equals the whole sum, so the weight is exactly 1.
        float cAr = colorA.R * invArea;
        float cAg = colorA.G * invArea;
        float cAb = colorA.B * invArea;
        float cAa = colorA.A * invArea;
        float cBr = colorB.R * invArea;
        float cBg = colorB.G * invArea;
        float cBb = colorB.B * invArea;
        float cBa = colorB.A * invArea;
        float cCr = colorC.R * invArea;
        float cCg = colorC.G * invArea;
        float cCb = colorC.B * invArea;
        float cCa = colorC.A * invArea;
        // Per-column step of each blended channel. It is the edge dy steps weighted the same way,
        // so it stays linear across the row.
        float xStepR = f1dy * cAr + f2dy * cBr + f0dy * cCr;
        float xStepG = f1dy * cAg + f2dy * cBg + f0dy * cCg;
        float xStepB = f1dy * cAb + f2dy * cBb + f0dy * cCb;
        float xStepA = f1dy * cAa + f2dy * cBa + f0dy * cCa;
        // Per-row step of each blended channel, built from the edge dx steps.
        float yStepR = f1dx * cAr + f2dx * cBr + f0dx * cCr;
        float yStepG = f1dx * cAg + f2dx * cBg + f0dx * cCg;
        float yStepB = f1dx * cAb + f2dx * cBb + f0dx * cCb;
        float yStepA = f1dx * cAa + f2dx * cBa + f0dx * cCa;
        float rowR = f1 * cAr + f2 * cBr + f0 * cCr;
        float rowG = f1 * cAg + f2 * cBg + f0 * cCg;
        float rowB = f1 * cAb + f2 * cBb + f0 * cCb;
        float rowA = f1 * cAa + f2 * cBa + f0 * cCa;

        // Loop x & iterate by each pixel, y jumping a full pixel width
        for (int y = top; y < bottom; y++)
        {
            int index = y * Width + left;

            // Each row restarts from the left-column values and advances incrementally. The outer
            // values only ever move down one row.
            float fy0 = f0;
            float fy1 = f1;
            float fy2 = f2;
            float pixelR = rowR;
            float pixelG = rowG;
            float pixelB = rowB;
            float pixelA = rowA;

            for (int x = left; x < right; x++)
            {
                // A pixel is covered only when all three edge values are at most zero. That holds
                // for the vertex order used in Main; the opposite winding draws nothing. Pixels
                // exactly on an edge count as covered.
                bool covered = fy0 <= 0 && fy1 <= 0 && fy2 <= 0;

                if (covered)
                {
                    // Averaged colour and alpha:
                    buffer[index] = new Color(
                        (byte)Math.Clamp(pixelR, 0, 255),
                        (byte)Math.Clamp(pixelG, 0, 255),
                        (byte)Math.Clamp(pixelB, 0, 255),
                        (byte)Math.Clamp(pixelA, 0, 255)
                    );
                }

                index += 1; // Incremnet by a single x to move a horrizontal line

                fy0 = fy0 + f0dy;
                fy1 = fy1 + f1dy;
                fy2 = fy2 + f2dy;
                pixelR += xStepR;
                pixelG += xStepG;
                pixelB += xStepB;
                pixelA += xStepA;
            }

            // Increment by a single edge
            f0 = f0 + f0dx;
            f1 = f1 + f1dx;
            f2 = f2 + f2dx;
            rowR += yStepR;
            rowG += yStepG;
            rowB += yStepB;
            rowA += yStepA;
        }
    }

    private static bool PointOnRight(Vector2 a, Vector2 b, Vector2 p)
    {
        Vector2 edge = b - a;
        Vector2 delta = p - a;
        // Z Cross product:
        float zCross = edge.X * delta.Y - edge.Y * delta.X;
        // Zero counts as right, so points on the edge pass, which matches the rasterizer's <= 0
        // test.
        if (zCross <= 0)
        {
            return true;
        }

        return false;
    }

    private static bool PointInTri(Vector2 v0, Vector2 v1, Vector2 v2, Vector2 p)
    {
        // Right of AB:
        bool right0 = PointOnRight(v0, v1, p);
        bool right1 = PointOnRight(v1, v2, p);
        bool right2 = PointOnRight(v2, v0, p);

        if (right0 && right1 && right2)
        {
            return true;
        }

        return false;
    }

    private static bool PointInTri(int x0, int y0, int x1, int y1, int x2, int y2, int px, int py)
    {
        Vector2 v0 = new(x0, y0);
        Vector2 v1 = new(x1, y1);
        Vector2 v2 = new(x2, y2);
        Vector2 p = new(px, py);
        // Right of AB:
        bool right0 = PointOnRight(v0, v1, p);
        bool right1 = PointOnRight(v1, v2, p);
        bool right2 = PointOnRight(v2, v0, p);

        if (right0 && right1 && right2)
        {
            return true;
        }
        return false;
    }
}
