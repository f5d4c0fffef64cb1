// Stand-in for the Unity engine, which is not on this machine: camera, raycasts, audio, UI and the
// event system's handlers, written from what the game's scripts and the example host call.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A top-down camera: screen point (x, y) looks straight down on the world point (x, z) that lies
    /// as far from the camera as the screen point from the screen's centre.
    /// </summary>
    public class Camera : Component
    {
        public static Camera main => GameObject.scene.Where(obj => obj.activeInHierarchy).Select(obj => obj.GetComponent<Camera>()).FirstOrDefault(camera => camera != null);

        public Ray ScreenPointToRay(Vector3 pos)
        {
            return new Ray(transform.position + new Vector3(pos.x - Screen.width / 2f, 0f, pos.y - Screen.height / 2f), new Vector3(0f, -1f, 0f));
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size;
    }

    public static class Physics
    {
        /// <summary>
        /// Hits the nearest active box collider on a layer in the mask within maxDistance.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float nearest = maxDistance;
            foreach (GameObject obj in GameObject.scene.Where(obj => obj.activeInHierarchy && (layerMask & (1 << obj.layer)) != 0).ToList())
            {
                BoxCollider box = obj.GetComponent<BoxCollider>();
                if (box == null) { continue; }
                Vector3 min = obj.transform.position + box.center - box.size * 0.5f;
                Vector3 max = min + box.size;
                float enter = 0f, exit = nearest;
                if (Slab(ray.origin.x, ray.direction.x, min.x, max.x, ref enter, ref exit)
                    && Slab(ray.origin.y, ray.direction.y, min.y, max.y, ref enter, ref exit)
                    && Slab(ray.origin.z, ray.direction.z, min.z, max.z, ref enter, ref exit))
                {
                    nearest = enter;
                    hitInfo = new RaycastHit { collider = box, point = ray.origin + ray.direction * enter };
                }
            }
            return hitInfo.collider != null;
        }

        private static bool Slab(float origin, float direction, float min, float max, ref float enter, ref float exit)
        {
            if (direction == 0f) { return origin >= min && origin <= max; }
            float first = (min - origin) / direction, second = (max - origin) / direction;
            enter = Math.Max(enter, Math.Min(first, second));
            exit = Math.Min(exit, Math.Max(first, second));
            return enter <= exit;
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        private float level = 1f;
        public AudioClip clip;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Held to 0..1 as the engine does.
        /// </summary>
        public float volume { get => level; set => level = Math.Clamp(value, 0f, 1f); }

        public void Play() => isPlaying = true;
    }

    public class Canvas : Component { }

    public class CanvasGroup : Component
    {
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Button : Component
    {
        public bool interactable = true;
    }

    public class Image : Component
    {
        public float alphaHitTestMinimumThreshold;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public GameObject pointerDrag;
    }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IDropHandler { void OnDrop(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}
