// Stand-in for Unity's Camera, Ray, RaycastHit and Physics.Raycast: a perspective camera placed by its
// transform, and ray casts against the triangles of the scene's MeshColliders.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public int triangleIndex;
    }

    public class Camera : Behaviour
    {
        /// <summary>Vertical, in degrees.</summary>
        public float fieldOfView = 60f;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // The camera-space direction through a screen pixel, scaled so that its z is 1.
        Vector3 ViewDirection(Vector3 screen)
        {
            float tan = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            float x = (screen.x / Screen.width * 2f - 1f) * tan * aspect;
            float y = (screen.y / Screen.height * 2f - 1f) * tan;
            return new Vector3(x, y, 1f);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(transform.position, transform.rotation * ViewDirection(position));
        }

        /// <summary>The point under the pixel (x, y) at distance z along the view.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.position + transform.rotation * (ViewDirection(position) * position.z);
        }
    }

    public static class Physics
    {
        /// <summary>The nearest triangle of an active MeshCollider on a layer in layerMask.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            float best = maxDistance;
            foreach (Object o in Object.FindObjectsOfType(typeof(MeshCollider)))
            {
                MeshCollider collider = (MeshCollider)o;
                if (collider.sharedMesh == null || (layerMask & (1 << collider.gameObject.layer)) == 0)
                    continue;
                Vector3[] v = collider.sharedMesh.vertices;
                for (int i = 0; i < v.Length; i++)
                    v[i] = collider.transform.TransformPoint(v[i]);
                int[] t = collider.sharedMesh.triangles;
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    float d;
                    if (Intersect(ray, v[t[i]], v[t[i + 1]], v[t[i + 2]], out d) && d < best)
                    {
                        best = d;
                        found = true;
                        hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, triangleIndex = i / 3 };
                    }
                }
            }
            return found;
        }

        // Moller-Trumbore ray and triangle intersection.
        static bool Intersect(Ray ray, Vector3 a, Vector3 b, Vector3 c, out float distance)
        {
            distance = 0f;
            Vector3 e1 = b - a, e2 = c - a;
            Vector3 p = Vector3.Cross(ray.direction, e2);
            float det = Vector3.Dot(e1, p);
            if (Math.Abs(det) < 1e-12f)
                return false;
            float inv = 1f / det;
            Vector3 s = ray.origin - a;
            float u = Vector3.Dot(s, p) * inv;
            if (u < 0f || u > 1f)
                return false;
            Vector3 q = Vector3.Cross(s, e1);
            float w = Vector3.Dot(ray.direction, q) * inv;
            if (w < 0f || u + w > 1f)
                return false;
            distance = Vector3.Dot(e2, q) * inv;
            return distance > 0f;
        }
    }
}
