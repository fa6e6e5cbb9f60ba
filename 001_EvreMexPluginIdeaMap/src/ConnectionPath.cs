using System;
using System.Collections.Generic;
using System.Drawing;

namespace EvreMex.Plugin.IdeaMap
{
	/// <summary>
	/// A box and the side of it where a link line is attached.
	/// </summary>
	public class ConnectorInfo{
		public Rectangle bounds;
		public ConnectorOrientation orientation;
		public ConnectorInfo(Rectangle bounds, ConnectorOrientation orientation){
			this.bounds = bounds;
			this.orientation = orientation;
		}
		/// <summary>
		/// The middle of the given side.
		/// </summary>
		public static Point GetConnectPosition(Rectangle rc, ConnectorOrientation ori){
			switch(ori){
				case ConnectorOrientation.Top:
					return new Point(rc.Left+rc.Width/2, rc.Top);
				case ConnectorOrientation.Left:
					return new Point(rc.Left, rc.Top+rc.Height/2);
				case ConnectorOrientation.Right:
					return new Point(rc.Right, rc.Top+rc.Height/2);
				default:
					return new Point(rc.Left+rc.Width/2, rc.Bottom);
			}
		}
		public Point Position{
			get{ return GetConnectPosition(bounds, orientation); }
		}
		/// <summary>
		/// The point margin units out from the side, straight away from the box.
		/// </summary>
		public Point GetLeadPosition(int margin){
			Point pt = Position;
			switch(orientation){
				case ConnectorOrientation.Top:
					pt.Y -= margin;
					break;
				case ConnectorOrientation.Left:
					pt.X -= margin;
					break;
				case ConnectorOrientation.Right:
					pt.X += margin;
					break;
				default:
					pt.Y += margin;
					break;
			}
			return pt;
		}
	}

	/// <summary>
	/// The routed (Snap) line between two boxes: it leaves and enters each box at a right angle to
	/// its side, runs in horizontal and vertical segments only, and goes round the two boxes.
	/// </summary>
	public class ConnectionPath{
		private const int margin = 15;
		private ConnectorInfo from;
		private ConnectorInfo to;
		public ConnectionPath(ConnectorInfo from, ConnectorInfo to){
			this.from = from;
			this.to = to;
		}
		/// <summary>
		/// Of the paths with one or two bends between the two lead points, the shortest that enters
		/// neither box; when each one does, the one bent at the middle.
		/// </summary>
		public Point[] CreateConnectionPath(){
			Point s = from.GetLeadPosition(margin), e = to.GetLeadPosition(margin);
			Rectangle all = Rectangle.Union(from.bounds, to.bounds);
			List<Point[]> candidates = new List<Point[]>();
			candidates.Add(new Point[]{ new Point((s.X+e.X)/2, s.Y), new Point((s.X+e.X)/2, e.Y) });
			candidates.Add(new Point[]{ new Point(s.X, (s.Y+e.Y)/2), new Point(e.X, (s.Y+e.Y)/2) });
			candidates.Add(new Point[]{ new Point(e.X, s.Y) });
			candidates.Add(new Point[]{ new Point(s.X, e.Y) });
			foreach(int x in new int[]{ Math.Min(all.Left-margin, Math.Min(s.X, e.X)), Math.Max(all.Right+margin, Math.Max(s.X, e.X)) }){
				candidates.Add(new Point[]{ new Point(x, s.Y), new Point(x, e.Y) });
			}
			foreach(int y in new int[]{ Math.Min(all.Top-margin, Math.Min(s.Y, e.Y)), Math.Max(all.Bottom+margin, Math.Max(s.Y, e.Y)) }){
				candidates.Add(new Point[]{ new Point(s.X, y), new Point(e.X, y) });
			}
			List<Point> best = null;
			int bestlen = int.MaxValue;
			foreach(Point[] bends in candidates){
				List<Point> path = new List<Point>();
				path.Add(from.Position);
				path.Add(s);
				path.AddRange(bends);
				path.Add(e);
				path.Add(to.Position);
				int len = 0;
				bool crosses = false;
				for(int i=1; i<path.Count; i++){
					len += Math.Abs(path[i].X-path[i-1].X)+Math.Abs(path[i].Y-path[i-1].Y);
					if(i >= 2 && i <= path.Count-2){
						crosses |= Crosses(path[i-1], path[i], from.bounds) || Crosses(path[i-1], path[i], to.bounds);
					}
				}
				if(best == null || (!crosses && len < bestlen)){
					best = path;
					bestlen = crosses ? int.MaxValue : len;
				}
			}
			// Points that repeat, or that lie on a straight run, are dropped.
			for(int i=best.Count-2; i>0; i--){
				Point a = best[i-1], b = best[i], c = best[i+1];
				if((a.X == b.X && b.X == c.X) || (a.Y == b.Y && b.Y == c.Y)) best.RemoveAt(i);
			}
			return best.ToArray();
		}
		/// <summary>
		/// Whether the horizontal or vertical segment a-b passes through the inside of rc.
		/// </summary>
		private static bool Crosses(Point a, Point b, Rectangle rc){
			int l = Math.Min(a.X, b.X), r = Math.Max(a.X, b.X), t = Math.Min(a.Y, b.Y), bt = Math.Max(a.Y, b.Y);
			return l < rc.Right && r > rc.Left && t < rc.Bottom && bt > rc.Top;
		}
	}
}
