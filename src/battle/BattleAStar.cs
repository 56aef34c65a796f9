/*
 * Four-way grid pathfinding on a width by height map with 1-based coordinates. PassTable marks
 * open tiles, and any non-passable actor blocks its tile. AStar finds a full path within a window
 * around the start, and BFS floods the tiles reachable within a step budget. FindPath combines
 * them and returns start-first node lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace battle
{
	public class BattleAStar
	{
		public int[] PassTable;
		public List<GameActor> _actors;
		public int width;
		public int height;

		private static readonly int[] neighbourX = { -1, 0, 1, 0 };
		private static readonly int[] neighbourY = { 0, -1, 0, 1 };

		public BattleAStar()
		{
		}

		public List<GameActor> actors
		{
			get { return _actors; }
		}

		/// <summary>
		/// Searches up to 4 steps around (tx,ty) for an open tile, preferring fewer steps and then
		/// closeness to (x,y), and writes it into tx,ty. Returns false when nothing within 4 steps
		/// is open.
		/// </summary>
		public bool FindClosetPoint(int x, int y, ref int tx, ref int ty)
		{
			int searchStep = 4;
			Path path = BFS(tx, ty, searchStep);
			Node best = null;
			for (int step = 1; step <= searchStep; step++)
			{
				foreach (Node node in path.nodes)
				{
					if (!node.pass || node.step != step)
						continue;

					if (best == null || Distance(best.x, best.y, x, y) > Distance(node.x, node.y, x, y))
					{
						best = node;
					}
				}

				if (best != null)
				{
					tx = best.x;
					ty = best.y;
					return true;
				}
			}
			return false;
		}

		public List<Node> FindPath(int step, int x, int y, int tx, int ty)
		{
			// Actors on the target tile are made passable during the search so they don't block
			// A*, then restored. The target tile is then dropped so the path ends beside it.
			List<GameActor> targetActors = FindActor(tx, ty);
			bool[] passable = new bool[targetActors.Count];
			for (int i = 0; i < targetActors.Count; i++)
			{
				passable[i] = targetActors[i].passable;
				targetActors[i].passable = true;
			}
			List<Node> pathList = AStar(x, y, tx, ty);
			for (int i = 0; i < targetActors.Count; i++)
			{
				targetActors[i].passable = passable[i];
			}

			if (pathList != null)
			{
				pathList.RemoveAt(pathList.Count - 1);
			}

			// The list includes the start, so step moves need step+1 nodes: step 3 with a 6-node
			// path keeps nodes 0 to 3. A shorter list, such as an adjacent or unreachable target,
			// falls through to the BFS fallback.
			if (pathList != null && pathList.Count > step + 1)
			{
				return pathList.GetRange(0, step + 1);
			}
			if (pathList != null && pathList.Count >= 2)
			{
				return pathList;
			}

			// The fallback picks, among tiles reachable within step moves, one strictly closer to
			// the target than the start, with ties going to the tile nearer the start. It returns
			// an empty list when there is none.
			Path path = BFS(x, y, step);
			int bestDist = Distance(x, y, tx, ty);
			Node best = null;
			for (int a = 0; a < 2 * path.step + 1; a++)
			for (int b = 0; b < 2 * path.step + 1; b++)
			{
				Node node = path.nodes[a, b];
				if (!node.pass || node.parent == null)
					continue;

				int dist = Distance(node.x, node.y, tx, ty);
				int distSelf = Distance(node.x, node.y, x, y);
				int bestSelf = distSelf;
				if (best != null)
				{
					bestSelf = Distance(best.x, best.y, x, y);
				}
				if (dist < bestDist || (dist == bestDist && distSelf < bestSelf))
				{
					bestDist = dist;
					best = path.nodes[a, b];
				}
			}

			if (best != null)
			{
				return BuildPath(best);
			}
			return new List<Node>();
		}

		private Node FindFNode(List<Node> nodes)
		{
			Node result = null;
			foreach (Node node in nodes)
			{
				if (result == null || result.F > node.F)
				{
					result = node;
				}
			}
			return result;
		}

		private static List<Node> BuildPath(Node last)
		{
			List<Node> result = new List<Node>();
			for (Node node = last; node != null; node = node.parent)
			{
				result.Add(node);
			}
			result.Reverse();
			return result;
		}

		/// <summary>
		/// The window is a square of side 2*range+1 centred on the start, where range is the
		/// Manhattan distance to the target. Start (2,2) to (4,3) gives range 3 and a 7x7 grid, and
		/// routes leaving the window are not found. A path is returned only when the last closed
		/// node is the target, otherwise null.
		/// </summary>
		public List<Node> AStar(int x, int y, int tx, int ty)
		{
			int range = Distance(x, y, tx, ty);
			int size = range * 2 + 1;
			Node[,] grid = new Node[size, size];
			for (int a = 0; a < size; a++)
			for (int b = 0; b < size; b++)
			{
				Node node = new Node();
				node.x = a - range + x;
				node.y = b - range + y;
				node.cx = a;
				node.cy = b;
				node.H = Distance(node.x, node.y, tx, ty);
				node.pass = Pass(node.x, node.y);
				grid[a, b] = node;
			}

			List<Node> openList = new List<Node>();
			List<Node> closeList = new List<Node>();
			openList.Add(grid[range, range]);

			while (openList.Count > 0)
			{
				Node current = FindFNode(openList);
				openList.Remove(current);
				closeList.Add(current);

				if (current.x == tx && current.y == ty)
					break;

				for (int i = 0; i < neighbourX.Length; i++)
				{
					int nx = current.cx + neighbourX[i];
					int ny = current.cy + neighbourY[i];
					if (nx < 0 || ny < 0 || nx >= size || ny >= size)
						continue;

					Node next = grid[nx, ny];
					if (!next.pass || closeList.Contains(next))
						continue;

					int step = current.step + 1;
					// A new node gets this parent and step count. An open node is re-parented only
					// when reached in fewer steps.
					if (!openList.Contains(next))
					{
						next.parent = current;
						next.step = step;
						openList.Add(next);
					}
					else if (step < next.step)
					{
						next.parent = current;
						next.step = step;
					}
				}
			}

			if (closeList.Count > 0)
			{
				Node last = closeList[closeList.Count - 1];
				if (last.x == tx && last.y == ty)
				{
					return BuildPath(last);
				}
			}
			return null;
		}

		public Path BFS(int x, int y, int step)
		{
			int size = step * 2 + 1;
			Node[,] grid = new Node[size, size];
			for (int a = 0; a < size; a++)
			for (int b = 0; b < size; b++)
			{
				Node node = new Node();
				node.x = a - step + x;
				node.y = b - step + y;
				node.cx = a;
				node.cy = b;
				node.pass = Pass(node.x, node.y) && Mathf.Abs(a - step) + Mathf.Abs(b - step) <= step;
				grid[a, b] = node;
			}

			List<Node> queue = new List<Node>();
			queue.Add(grid[step, step]);
			grid[step, step].close = true;

			while (queue.Count > 0)
			{
				Node current = queue[0];
				queue.RemoveAt(0);

				for (int i = 0; i < neighbourX.Length; i++)
				{
					int nx = current.cx + neighbourX[i];
					int ny = current.cy + neighbourY[i];
					if (nx < 0 || ny < 0 || nx >= size || ny >= size)
						continue;

					Node next = grid[nx, ny];
					if (next.pass && !next.close)
					{
						next.parent = current;
						next.step = current.step + 1;
						next.close = true;
						queue.Add(next);
					}
				}
			}

			// Unreached tiles (step 0) and the start itself lose pass, so callers see only tiles
			// reachable in 1 to step moves.
			for (int a = 0; a < size; a++)
			for (int b = 0; b < size; b++)
			{
				if (grid[a, b].step > step || grid[a, b].step == 0)
				{
					grid[a, b].pass = false;
				}
			}

			Path path = new Path();
			path.x = x;
			path.y = y;
			path.step = step;
			path.nodes = grid;
			return path;
		}

		public List<GameActor> FindActor(int x, int y)
		{
			List<GameActor> result = new List<GameActor>();
			foreach (GameActor actor in _actors)
			{
				if (actor.x == x && actor.y == y)
				{
					result.Add(actor);
				}
			}
			return result;
		}

		public bool Pass(int x, int y)
		{
			// PassTable is indexed by column: tile (x,y) sits at (x-1)*height+(y-1), so height 10
			// puts (2,3) at index 12.
			if (!IsValidCoord(x, y) || PassTable[(x - 1) * height + (y - 1)] == 0)
				return false;

			foreach (GameActor actor in FindActor(x, y))
			{
				if (!actor.passable)
					return false;
			}
			return true;
		}

		public bool IsValidCoord(int x, int y)
		{
			return x >= 1 && x <= width && y >= 1 && y <= height;
		}

		public static int Distance(GameBattler a, GameBattler b)
		{
			return Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y);
		}

		public static int Distance(int x, int y, int tx, int ty)
		{
			return Math.Abs(x - tx) + Math.Abs(y - ty);
		}
	}
}
