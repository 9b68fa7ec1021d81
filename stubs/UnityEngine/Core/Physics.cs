// Stand-in for Unity's UnityEngine (engine): Camera (perspective rays), Physics.Raycast against box/sphere/capsule colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's camera rays and raycasts. Camera.ScreenPointToRay turns a pixel into a
    /// perspective ray that starts on the near plane. Physics.Raycast tests that ray against each
    /// enabled collider on live game objects whose layer the mask allows, and keeps the nearest
    /// hit. Box colliders are tested in the transform's local space. Spheres and capsules are
    /// tested in world space, with their radius scaled by the transform's largest relevant scale. A
    /// ray that starts inside a shape reports no hit.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        private float m_Aspect = -1f;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        /// <summary>
        /// Always the full screen size in this stub. In Unity, pixelWidth and pixelHeight follow
        /// the camera's viewport rect, whereas here ScreenPointToRay maps pixels across the whole
        /// screen.
        /// </summary>
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        public float aspect
        {
            get => m_Aspect > 0f ? m_Aspect : (float)Screen.width / Screen.height;
            set => m_Aspect = value;
        }

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.LiveGameObjects())
                {
                    if (!go.CompareTag("MainCamera")) continue;
                    foreach (Component c in go.m_Components)
                    {
                        if (c is Camera cam && cam.enabled) return cam;
                    }
                }
                return null;
            }
        }

        private float TanHalfFov => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);

        /// <summary>A perspective ray from the near plane through the given pixel.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float nx = position.x / pixelWidth * 2f - 1f;
            float ny = position.y / pixelHeight * 2f - 1f;
            Transform t = transform;
            Vector3 dir = new Vector3(nx * TanHalfFov * aspect, ny * TanHalfFov, 1f);
            Vector3 origin = t.position + t.rotation * (dir * nearClipPlane);
            return new Ray(origin, t.rotation * dir);
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>Distance along the (unit) world ray to the first surface hit from outside.</summary>
        internal virtual bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }

        /// <summary>Ray against a local-space shape: the ray goes into the transform's space (with its scale).</summary>
        internal bool IntersectLocal(Ray ray, Func<Vector3, Vector3, (bool hit, float t, Vector3 normal)> localTest,
            out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Transform tr = transform;
            Vector3 o = tr.InverseTransformPoint(ray.origin);
            Vector3 d = tr.InverseTransformPoint(ray.origin + ray.direction) - o;
            if (d.sqrMagnitude < 1E-20f) return false;
            var result = localTest(o, d);
            if (!result.hit) return false;
            Vector3 worldPoint = tr.TransformPoint(o + d * result.t);
            distance = Vector3.Distance(ray.origin, worldPoint);
            Vector3 s = tr.lossyScale;
            Vector3 n = new Vector3(SafeDivide(result.normal.x, s.x), SafeDivide(result.normal.y, s.y), SafeDivide(result.normal.z, s.z));
            normal = (tr.rotation * n).normalized;
            return true;
        }

        private static float SafeDivide(float a, float b) => b == 0f ? a : a / b;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            return IntersectLocal(ray, (o, d) =>
            {
                Vector3 min = center - size * 0.5f;
                Vector3 max = center + size * 0.5f;
                float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
                int axis = -1;
                float sign = 0f;
                for (int i = 0; i < 3; i++)
                {
                    if (Math.Abs(d[i]) < 1E-12f)
                    {
                        if (o[i] < min[i] || o[i] > max[i]) return (false, 0f, Vector3.zero);
                        continue;
                    }
                    float t1 = (min[i] - o[i]) / d[i];
                    float t2 = (max[i] - o[i]) / d[i];
                    float s = -1f;
                    if (t1 > t2)
                    {
                        (t1, t2) = (t2, t1);
                        s = 1f;
                    }
                    if (t1 > tNear)
                    {
                        tNear = t1;
                        axis = i;
                        sign = s;
                    }
                    tFar = Math.Min(tFar, t2);
                    if (tNear > tFar) return (false, 0f, Vector3.zero);
                }
                if (axis < 0 || tNear < 0f) return (false, 0f, Vector3.zero);
                Vector3 n = Vector3.zero;
                n[axis] = sign;
                return (true, tNear, n);
            }, out distance, out normal);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            Vector3 s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            Vector3 c = transform.TransformPoint(center);
            bool hit = Physics.RaySphere(ray.origin, ray.direction, c, r, out distance);
            normal = hit ? (ray.GetPoint(distance) - c).normalized : Vector3.zero;
            return hit;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        /// <summary>0 = X, 1 = Y, 2 = Z axis.</summary>
        public int direction { get; set; } = 1;

        internal override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            Vector3 s = transform.lossyScale;
            float axisScale = Math.Abs(s[direction]);
            float r = radius * Math.Max(Math.Abs(s[(direction + 1) % 3]), Math.Abs(s[(direction + 2) % 3]));
            float half = Math.Max(0f, height * axisScale * 0.5f - r);
            Vector3 axisDir = Vector3.zero;
            axisDir[direction] = 1f;
            Vector3 c = transform.TransformPoint(center);
            Vector3 a = c - (transform.rotation * axisDir) * half;
            Vector3 b = c + (transform.rotation * axisDir) * half;
            if (!Physics.RayCapsule(ray.origin, ray.direction, a, b, r, out distance)) return false;
            Vector3 p = ray.GetPoint(distance);
            Vector3 ab = b - a;
            float k = ab.sqrMagnitude < 1E-12f ? 0f : Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude);
            normal = (p - (a + ab * k)).normalized;
            return true;
        }
    }

    /// <summary>No mesh data in the stand-in: never hit by rays.</summary>
    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray, out _, maxDistance, layerMask);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool found = false;
            foreach (RaycastHit h in Hits(ray, maxDistance, layerMask))
            {
                if (!found || h.distance < hitInfo.distance)
                {
                    hitInfo = h;
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
            => Raycast(new Ray(origin, direction), out _, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers)
            => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);

        private static IEnumerable<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask)
        {
            if (ray.direction.sqrMagnitude < 1E-12f) yield break;
            foreach (GameObject go in Engine.LiveGameObjects())
            {
                if ((layerMask & (1 << go.layer)) == 0) continue;
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!(c is Collider col) || !col.enabled || col.m_Destroyed) continue;
                    if (col.Intersect(ray, out float distance, out Vector3 normal) && distance <= maxDistance)
                    {
                        yield return new RaycastHit
                        {
                            collider = col,
                            distance = distance,
                            point = ray.GetPoint(distance),
                            normal = normal
                        };
                    }
                }
            }
        }

        /// <summary>Nearest entry distance of a ray (unit direction) into a sphere from outside.</summary>
        internal static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            t = 0f;
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d);
            float cc = Vector3.Dot(m, m) - r * r;
            if (cc <= 0f) return false;
            if (b > 0f) return false;
            float disc = b * b - cc;
            if (disc < 0f) return false;
            t = -b - (float)Math.Sqrt(disc);
            return t >= 0f;
        }

        /// <summary>Nearest entry distance of a ray (unit direction) into the capsule around segment a-b from outside.</summary>
        internal static bool RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float t)
        {
            t = float.PositiveInfinity;
            Vector3 ab = b - a;
            float abLen2 = ab.sqrMagnitude;
            // inside test: distance from origin to the segment
            float k0 = abLen2 < 1E-12f ? 0f : Mathf.Clamp01(Vector3.Dot(o - a, ab) / abLen2);
            if ((o - (a + ab * k0)).sqrMagnitude <= r * r) return false;
            bool hit = false;
            if (abLen2 >= 1E-12f)
            {
                Vector3 axis = ab / (float)Math.Sqrt(abLen2);
                Vector3 ao = o - a;
                Vector3 dPerp = d - axis * Vector3.Dot(d, axis);
                Vector3 oPerp = ao - axis * Vector3.Dot(ao, axis);
                float qa = Vector3.Dot(dPerp, dPerp);
                float qb = 2f * Vector3.Dot(dPerp, oPerp);
                float qc = Vector3.Dot(oPerp, oPerp) - r * r;
                float disc = qb * qb - 4f * qa * qc;
                if (qa > 1E-12f && disc >= 0f)
                {
                    float tc = (-qb - (float)Math.Sqrt(disc)) / (2f * qa);
                    if (tc >= 0f)
                    {
                        float along = Vector3.Dot(o + d * tc - a, axis);
                        if (along >= 0f && along * along <= abLen2)
                        {
                            t = tc;
                            hit = true;
                        }
                    }
                }
            }
            if (RaySphere(o, d, a, r, out float ta) && ta < t)
            {
                t = ta;
                hit = true;
            }
            if (RaySphere(o, d, b, r, out float tb) && tb < t)
            {
                t = tb;
                hit = true;
            }
            return hit;
        }
    }
}
