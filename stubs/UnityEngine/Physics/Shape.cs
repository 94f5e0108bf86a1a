// Part of the physics stand-in (not Unity API): a collider's world shape, either an oriented box
// or a capsule (a segment with a radius; a sphere when the segment is a point), with the ray,
// closest-point, bounds and separation tests that queries and contacts use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal struct Shape
    {
        private bool _isBox;
        private Vector3 _center;
        private Quaternion _rotation;
        private Vector3 _half;
        private Vector3 _a;
        private Vector3 _b;
        private float _radius;

        internal static Shape Box(Vector3 center, Quaternion rotation, Vector3 halfSize)
        {
            return new Shape { _isBox = true, _center = center, _rotation = rotation, _half = halfSize };
        }

        internal static Shape Capsule(Vector3 a, Vector3 b, float radius)
        {
            return new Shape { _a = a, _b = b, _center = (a + b) * 0.5f, _radius = radius };
        }

        internal Vector3 Center
        {
            get { return _center; }
        }

        internal Bounds Bounds
        {
            get
            {
                Bounds b = new Bounds();
                if (_isBox)
                {
                    Vector3 ext = Vector3.zero;
                    for (int i = 0; i < 3; i++)
                    {
                        Vector3 axis = Vector3.zero;
                        axis[i] = _half[i];
                        Vector3 w = _rotation * axis;
                        ext += new Vector3(Math.Abs(w.x), Math.Abs(w.y), Math.Abs(w.z));
                    }
                    b.center = _center;
                    b.extents = ext;
                }
                else
                {
                    Vector3 r = Vector3.one * _radius;
                    b.SetMinMax(Vector3.Min(_a, _b) - r, Vector3.Max(_a, _b) + r);
                }
                return b;
            }
        }

        /// <summary>The point of the shape nearest to p; p itself when inside.</summary>
        internal Vector3 Closest(Vector3 p)
        {
            if (_isBox)
            {
                Vector3 local = Quaternion.Inverse(_rotation) * (p - _center);
                for (int i = 0; i < 3; i++)
                    local[i] = Mathf.Clamp(local[i], -_half[i], _half[i]);
                return _center + _rotation * local;
            }
            Vector3 q = OnSegment(p);
            Vector3 v = p - q;
            float d = v.magnitude;
            return d <= _radius ? p : q + v * (_radius / d);
        }

        private Vector3 OnSegment(Vector3 p)
        {
            Vector3 ab = _b - _a;
            float len2 = ab.sqrMagnitude;
            if (len2 < 1e-12f)
                return _a;
            return _a + ab * Mathf.Clamp01(Vector3.Dot(p - _a, ab) / len2);
        }

        /// <summary>Where a ray (unit direction) enters the shape grown by inflate; no hit when it
        /// starts inside.</summary>
        internal bool Raycast(Vector3 origin, Vector3 dir, float inflate, out float distance, out Vector3 normal)
        {
            return _isBox ? BoxRay(origin, dir, inflate, out distance, out normal) : RoundRay(origin, dir, _radius + inflate, out distance, out normal);
        }

        private bool BoxRay(Vector3 origin, Vector3 dir, float inflate, out float distance, out Vector3 normal)
        {
            Quaternion inv = Quaternion.Inverse(_rotation);
            Vector3 o = inv * (origin - _center), d = inv * dir;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 n = Vector3.zero;
            distance = 0f;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float h = _half[i] + inflate;
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (Math.Abs(o[i]) > h)
                        return false;
                    continue;
                }
                float t1 = (-h - o[i]) / d[i], t2 = (h - o[i]) / d[i];
                if (t1 > t2)
                {
                    float s = t1;
                    t1 = t2;
                    t2 = s;
                }
                if (t1 > near)
                {
                    near = t1;
                    n = Vector3.zero;
                    n[i] = d[i] > 0f ? -1f : 1f;
                }
                far = Math.Min(far, t2);
            }
            if (near > far || near < 0f)
                return false;
            distance = near;
            normal = _rotation * n;
            return true;
        }

        private bool RoundRay(Vector3 origin, Vector3 dir, float r, out float distance, out Vector3 normal)
        {
            distance = float.PositiveInfinity;
            normal = Vector3.zero;
            if ((origin - OnSegment(origin)).sqrMagnitude <= r * r)
                return false;
            SphereRay(_a, origin, dir, r, ref distance, ref normal);
            SphereRay(_b, origin, dir, r, ref distance, ref normal);
            Vector3 ab = _b - _a;
            float len = ab.magnitude;
            if (len > 1e-6f)
            {
                Vector3 u = ab / len, m = origin - _a;
                Vector3 dp = dir - u * Vector3.Dot(dir, u), mp = m - u * Vector3.Dot(m, u);
                float a = dp.sqrMagnitude, b = Vector3.Dot(mp, dp), c = mp.sqrMagnitude - r * r, disc = b * b - a * c;
                if (a > 1e-12f && disc >= 0f)
                {
                    float t = (-b - (float)Math.Sqrt(disc)) / a;
                    float s = Vector3.Dot(m + dir * t, u);
                    if (t >= 0f && t < distance && s >= 0f && s <= len)
                    {
                        distance = t;
                        normal = (mp + dp * t) / r;
                    }
                }
            }
            return distance < float.PositiveInfinity;
        }

        private static void SphereRay(Vector3 center, Vector3 origin, Vector3 dir, float r, ref float distance, ref Vector3 normal)
        {
            Vector3 m = origin - center;
            float b = Vector3.Dot(m, dir), disc = b * b - (m.sqrMagnitude - r * r);
            if (disc < 0f)
                return;
            float t = -b - (float)Math.Sqrt(disc);
            if (t >= 0f && t < distance)
            {
                distance = t;
                normal = (m + dir * t) / r;
            }
        }

        /// <summary>The farthest the shape reaches along the unit direction n.</summary>
        private float Extent(Vector3 n)
        {
            if (!_isBox)
                return Math.Max(Vector3.Dot(_a, n), Vector3.Dot(_b, n)) + _radius;
            float reach = Vector3.Dot(_center, n);
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = Vector3.zero;
                axis[i] = _half[i];
                reach += Math.Abs(Vector3.Dot(_rotation * axis, n));
            }
            return reach;
        }

        /// <summary>The point of the shape's core nearest to p: of the box (p itself when inside),
        /// or of the capsule's segment.</summary>
        private Vector3 Core(Vector3 p)
        {
            return _isBox ? Closest(p) : OnSegment(p);
        }

        /// <summary>The shortest move found that takes body out of obstacle: its unit direction
        /// (normal) and length. Tried along the line between their nearest core points, the line
        /// between their centres, up, and the boxes' face normals; along each, the move is the
        /// overlap of the two shapes' reaches.</summary>
        internal static float Separation(Shape body, Shape obstacle, out Vector3 normal)
        {
            Vector3 x = body._center, y = obstacle._center;
            for (int i = 0; i < 8; i++)
            {
                x = body.Core(y);
                y = obstacle.Core(x);
            }
            List<Vector3> directions = new List<Vector3> { x - y, body._center - obstacle._center, Vector3.up };
            foreach (Shape box in new[] { body, obstacle })
                for (int i = 0; box._isBox && i < 3; i++)
                {
                    Vector3 axis = Vector3.zero;
                    axis[i] = 1f;
                    directions.Add(box._rotation * axis);
                    directions.Add(box._rotation * -axis);
                }
            normal = Vector3.up;
            float shortest = float.PositiveInfinity;
            foreach (Vector3 direction in directions)
            {
                if (direction.sqrMagnitude < 1e-8f)
                    continue;
                Vector3 n = direction.normalized;
                float move = obstacle.Extent(n) + body.Extent(-n);
                if (move < shortest)
                {
                    shortest = move;
                    normal = n;
                }
            }
            return shortest;
        }

        /// <summary>Whether two shapes overlap, by alternating closest points (both are convex);
        /// point is where they touch.</summary>
        internal static bool Overlap(Shape x, Shape y, out Vector3 point)
        {
            point = y._center;
            if (!x.Bounds.Intersects(y.Bounds))
                return false;
            for (int i = 0; i < 32; i++)
            {
                Vector3 px = x.Closest(point), py = y.Closest(px);
                if ((px - py).sqrMagnitude < 1e-8f)
                {
                    point = (px + py) * 0.5f;
                    return true;
                }
                if ((py - point).sqrMagnitude < 1e-12f)
                    return false;
                point = py;
            }
            return false;
        }
    }
}
