// Stand-in for SettlersEngine's A* path search: eight-way A* over a grid of nodes, returning the path from start to end (both included) or null.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SettlersEngine
{
    public interface IPathNode<TUserContext>
    {
        bool IsWalkable(TUserContext inContext);
    }

    public class SpatialAStar<TPathNode, TUserContext> where TPathNode : IPathNode<TUserContext>
    {
        private readonly TPathNode[,] _grid;

        public SpatialAStar(TPathNode[,] grid)
        {
            _grid = grid;
        }

        public LinkedList<TPathNode> Search(Vector2 start, Vector2 end, TUserContext userContext)
        {
            int w = _grid.GetLength(0), h = _grid.GetLength(1);
            int sx = (int)start.x, sy = (int)start.y, ex = (int)end.x, ey = (int)end.y;
            var cost = new double[w, h];
            var from = new int[w, h];
            var closed = new bool[w, h];
            for (var x = 0; x < w; x++)
                for (var y = 0; y < h; y++)
                    cost[x, y] = double.MaxValue;
            var open = new PriorityQueue<int, double>();
            cost[sx, sy] = 0;
            from[sx, sy] = -1;
            open.Enqueue(sx * h + sy, 0);
            while (open.TryDequeue(out var at, out _))
            {
                int cx = at / h, cy = at % h;
                if (closed[cx, cy]) continue;
                closed[cx, cy] = true;
                if (cx == ex && cy == ey)
                {
                    var path = new LinkedList<TPathNode>();
                    for (var k = at; k >= 0; k = from[k / h, k % h])
                        path.AddFirst(_grid[k / h, k % h]);
                    return path;
                }
                for (var dx = -1; dx <= 1; dx++)
                    for (var dy = -1; dy <= 1; dy++)
                    {
                        int nx = cx + dx, ny = cy + dy;
                        if ((dx == 0 && dy == 0) || nx < 0 || ny < 0 || nx >= w || ny >= h || closed[nx, ny]
                            || !_grid[nx, ny].IsWalkable(userContext))
                            continue;
                        var next = cost[cx, cy] + (dx != 0 && dy != 0 ? Math.Sqrt(2) : 1);
                        if (next >= cost[nx, ny]) continue;
                        cost[nx, ny] = next;
                        from[nx, ny] = at;
                        int hx = Math.Abs(nx - ex), hy = Math.Abs(ny - ey);
                        open.Enqueue(nx * h + ny, next + Math.Max(hx, hy) + (Math.Sqrt(2) - 1) * Math.Min(hx, hy));
                    }
            }
            return null;
        }
    }
}
