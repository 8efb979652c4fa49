/*
 * Integer 2D point with value equality, component-wise addition and subtraction, and a "X, Y" text
 * form.
 */
using UnityEngine;

public struct Point {
    public int X;
    public int Y;

    public Point(int x, int y) {
        this.X = x;
        this.Y = y;
    }
    /// <summary>
    /// Boxed comparison: null or any object that is not a Point is unequal.
    /// </summary>
    public override bool Equals(object obj) {
        if (obj == null)
            return false;
        if (!(obj is Point))
            return false;
        Point p = (Point)obj;

        return X == p.X && Y == p.Y;
    }
    public bool Equals(Point p) {
        return X == p.X && Y == p.Y;
    }
    /// <summary>
    /// Combines X and Y; for example, (2, 5) gives 2*31+5 = 67, and distinct points can collide,
    /// such as (0, 31) and (1, 0).
    /// </summary>
    public override int GetHashCode() {
        return X * 31 + Y; // more or less std::pair<>
    }
    public override string ToString() {
        return X + ", " + Y;
    }

    public static Point operator + (Point a, Point b) {
        return new Point(a.X + b.X, a.Y + b.Y);
    }
    public static Point operator -(Point a, Point b) {
        return new Point(a.X - b.X, a.Y - b.Y);
    }
    public static bool operator == (Point a, Point b) {
        return a.X == b.X && a.Y == b.Y;
    }
    public static bool operator !=(Point a, Point b) {
        return !(a == b);
    }
}
