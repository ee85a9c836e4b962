using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The level's squares: columns GridX -4..4 (column 0 centred on x = 0), rows from GridY 0 up,
/// each filled from its own tile seed, so one seed always gives one level.
/// </summary>
public class Grid {
    public const int N = 512;
    private const int MinX = -4;
    private const int Columns = 9;

    public List<Square> SqrGrid = new List<Square>();
    private int rows;

    public Grid(int rows) {
        while (this.rows < rows)
            AddRow();
    }

    // Adds rows until the top row reaches worldY.
    public void EnsureRows(float worldY) {
        while (rows * N <= worldY)
            AddRow();
    }

    private void AddRow() {
        for (int gx = MinX; gx < MinX + Columns; gx++) {
            Square sqr = new Square(gx * N - N / 2, rows * N, gx, rows);
            sqr.Rand = new System.Random(Game.GameRandomizer.GetTileSeed(gx, rows));
            sqr.Init();
            Fill(sqr, GameSettings.SqrLevels, GameSettings.SqrRandomRange, GameSettings.SqrEdgeMargin, GameSettings.NodeMinSize, GameSettings.NodeMaxSize);
            SqrGrid.Add(sqr);
        }
        rows++;
    }

    public Square GetSquareFromGridPosition(int x, int y) {
        if (x < MinX || x >= MinX + Columns || y < 0 || y >= rows)
            return null;
        return SqrGrid[y * Columns + x - MinX];
    }

    // randomRange: how far (a fraction of the side) a split may move off the middle.
    public void Fill(Square square, int levels, float randomRange, float edgeMargin, float minSize, float maxSize) {
        Split(square, square.x, square.y, N, N, levels, true, randomRange, edgeMargin, minSize, maxSize);
    }

    private void Split(Square sqr, float x, float y, float w, float h, int levels, bool first, float range, float margin, float min, float max) {
        System.Random r = sqr.Rand;
        if (levels > 0 && (first || r.NextDouble() < 0.75)) {
            float sx = w * OFCRandom.RandomFloatRange(0.5f - range, 0.5f + range, r);
            float sy = h * OFCRandom.RandomFloatRange(0.5f - range, 0.5f + range, r);
            Split(sqr, x, y, sx, sy, levels - 1, false, range, margin, min, max);
            Split(sqr, x + sx, y, w - sx, sy, levels - 1, false, range, margin, min, max);
            Split(sqr, x, y + sy, sx, h - sy, levels - 1, false, range, margin, min, max);
            Split(sqr, x + sx, y + sy, w - sx, h - sy, levels - 1, false, range, margin, min, max);
            return;
        }
        // A leaf holds one circle inside its margin; a leaf too small for minSize stays empty (size 0).
        float room = Mathf.Min(w, h) * 0.5f - margin;
        int size = room < min ? 0 : (int)OFCRandom.RandomFloatRange(min, Mathf.Min(room, max), r);
        float slack = Mathf.Max(room - size, 0f);
        float cx = x + w * 0.5f + OFCRandom.RandomFloatRange(-slack, slack, r);
        float cy = y + h * 0.5f + OFCRandom.RandomFloatRange(-slack, slack, r);
        sqr.UnspawnedNodes.Add(new AbstractNode(cx, cy, size, r.Next()));
    }
}
