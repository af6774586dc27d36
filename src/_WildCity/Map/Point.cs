/*
 * An integer grid coordinate on the horizontal plane, with X mapping to world x and Y to world z.
 * Building one from a world position rounds to the nearest whole number, and converting back puts
 * it at height zero. It has value equality and additive arithmetic, and serves as the dictionary
 * key for map element lookups.
 */
using System;
using UnityEngine;

namespace _WildCity.Map
{
	[Serializable]
	public struct Point : IEquatable<Point>
	{
		public int X;
		public int Y;

		public static readonly Point Zero = new Point(0, 0);
		public static readonly Point One = new Point(1, 1);

		public Point(int x, int y)
		{
			X = x;
			Y = y;
		}

		public Point(Vector3 worldPosition)
		{
			// Mathf.RoundToInt rounds halves to the even neighbour, so 2.5 becomes 2 and 3.5
			// becomes 4.
			X = Mathf.RoundToInt(worldPosition.x);
			Y = Mathf.RoundToInt(worldPosition.z);
		}

		public Vector3 AsVector3
		{
			get { return new Vector3(X, 0, Y); }
		}

		public static Point operator +(Point a, Point b)
		{
			return new Point(a.X + b.X, a.Y + b.Y);
		}

		public static Point operator -(Point a, Point b)
		{
			return new Point(a.X - b.X, a.Y - b.Y);
		}

		public static Point operator *(Point a, int factor)
		{
			return new Point(a.X * factor, a.Y * factor);
		}

		public static bool operator ==(Point a, Point b)
		{
			return a.X == b.X && a.Y == b.Y;
		}

		public static bool operator !=(Point a, Point b)
		{
			return !(a == b);
		}

		public static implicit operator Vector3(Point point)
		{
			return point.AsVector3;
		}

		// explicit on purpose: an implicit one would make Point + Vector3 ambiguous
		public static explicit operator Point(Vector3 worldPosition)
		{
			return new Point(worldPosition);
		}

		public bool Equals(Point other)
		{
			return this == other;
		}

		public override bool Equals(object obj)
		{
			// Any non-Point object, including null, compares unequal.
			return obj is Point && this == (Point) obj;
		}

		// unique for |X|, |Y| below 32768
		public override int GetHashCode()
		{
			return unchecked((X << 16) ^ (Y & 0xFFFF));
		}

		public override string ToString()
		{
			return string.Format("({0}, {1})", X, Y);
		}
	}
}
