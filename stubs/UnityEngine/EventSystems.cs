// Stand-in for the Unity engine: pointer events, written from the game's calls. Not the engine
// itself.
using System;
using System.Linq;

namespace UnityEngine.EventSystems {
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public struct RaycastResult {
        public GameObject gameObject;
    }

    public class PointerEventData {
        public RaycastResult pointerPressRaycast;
        public GameObject pointerPress, pointerDrag;
        public bool dragging;
    }

    /// <summary>
    /// Turns Input's pointer (KeyCode.Mouse0 and mousePosition) into events, once a frame.
    /// </summary>
    static class Pointer {
        static PointerEventData press;
        static Vector3 last;

        internal static void Process() {
            Vector3 at = Input.mousePosition;
            if (Input.GetKeyDown(KeyCode.Mouse0)) {
                press = new PointerEventData();
                press.pointerPressRaycast.gameObject = Raycast(Camera.main.ScreenToWorldPoint(at));
                press.pointerPress = Execute<IPointerDownHandler>(press.pointerPressRaycast.gameObject, h => h.OnPointerDown(press));
                press.pointerDrag = Handler<IDragHandler>(press.pointerPressRaycast.gameObject);
            } else if (press != null && Input.GetKey(KeyCode.Mouse0) && at != last && press.pointerDrag) {
                if (!press.dragging) {
                    press.dragging = true;
                    Execute<IBeginDragHandler>(press.pointerDrag, h => h.OnBeginDrag(press));
                }
                Execute<IDragHandler>(press.pointerDrag, h => h.OnDrag(press));
            }
            if (press != null && Input.GetMouseButtonUp(0)) {
                if (press.dragging) {
                    Execute<IEndDragHandler>(press.pointerDrag, h => h.OnEndDrag(press));
                }
                Execute<IPointerUpHandler>(press.pointerPress, h => h.OnPointerUp(press));
                if (!press.dragging) {
                    // The click goes to the pressed object whatever lies under the pointer at
                    // release; Unity sends it only when the release is over that same object.
                    Execute<IPointerClickHandler>(press.pointerPress, h => h.OnPointerClick(press));
                }
                press = null;
            }
            last = at;
        }

        /// <summary>
        /// The topmost collider under the point among the layers the camera shows: highest sorting
        /// order first, then nearest in z.
        /// </summary>
        static GameObject Raycast(Vector2 p) => Engine.objects
            .Where(o => o.activeInHierarchy && Camera.main.Shows(o))
            .SelectMany(o => o.components.OfType<Collider2D>()).Where(c => c.enabled && c.Contains(p))
            .OrderByDescending(c => c.GetComponentInParent<SpriteRenderer>()?.sortingOrder ?? 0)
            .ThenBy(c => c.transform.position.z)
            .Select(c => c.gameObject).FirstOrDefault();

        /// <summary>
        /// The nearest object upward from o with an enabled behaviour that handles T.
        /// </summary>
        static GameObject Handler<T>(GameObject o) {
            for (Transform t = o ? o.transform : null; t is not null; t = t.parent) {
                if (t.gameObject.components.Any(c => c is T && c is Behaviour b && b.isActiveAndEnabled)) {
                    return t.gameObject;
                }
            }
            return null;
        }

        static GameObject Execute<T>(GameObject o, Action<T> call) {
            GameObject target = Handler<T>(o);
            if (target) {
                foreach (T h in target.components.OfType<T>().ToList()) {
                    try {
                        call(h);
                    } catch (Exception e) {
                        Console.Error.WriteLine(e);
                    }
                }
            }
            return target;
        }
    }
}
