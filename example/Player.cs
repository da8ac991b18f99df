// The host's part: the grid as the screen shows it, and a player's finger on it.
using System;
using System.Linq;
using UnityEngine;

public static class Player
{
    // The grid's cells row by row from the top, read off the scene's sprites (null outside a round)
    public static GameObject[,] Grid()
    {
        GameObject[] cells = Sprites(Common.SHAPE_ORDER).OrderByDescending(o => o.transform.position.y).ThenBy(o => o.transform.position.x).ToArray();
        if (cells.Length != 144)
            return null;
        GameObject[,] grid = new GameObject[12, 12];
        for (int k = 0; k < cells.Length; k++)
            grid[k / 12, k % 12] = cells[k];
        return grid;
    }

    public static GameObject[] Sprites(int sortingOrder) =>
        Engine.objects.Where(o => o.activeSelf && o.GetComponent<SpriteRenderer>()?.sortingOrder == sortingOrder).ToArray();

    public static Vector2 OnScreen(GameObject go) => Camera.main.WorldToScreenPoint(go.transform.position);

    // Press on cell (r1, c1), move over a few frames to a quarter cell past the centre of (r2, c2) and hold it there
    public static void Hold(int r1, int c1, int r2, int c2)
    {
        GameObject[,] grid = Grid();
        Vector2 from = OnScreen(grid[r1, c1]), to = OnScreen(grid[r2, c2]);
        float quarter = (OnScreen(grid[0, 1]).x - OnScreen(grid[0, 0]).x) / 4f;
        to = new Vector2(to.x + Math.Sign(c2 - c1) * quarter, to.y - Math.Sign(r2 - r1) * quarter);
        Engine.Press(from);
        for (int k = 1; k <= 5; k++)
            Engine.Move(new Vector2(from.x + (to.x - from.x) * Math.Min(k, 4) / 4f, from.y + (to.y - from.y) * Math.Min(k, 4) / 4f));
    }

    public static void Drag(int r1, int c1, int r2, int c2)
    {
        Hold(r1, c1, r2, c2);
        Engine.Release();
    }
}
