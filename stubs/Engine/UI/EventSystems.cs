// Stands in for UnityEngine.EventSystems (uGUI): UIBehaviour, EventSystem, PointerEventData and the click
// handler interface. No input is read; a click is delivered by calling OnPointerClick.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;

        // The enabled EventSystem; null while none is in the scene.
        public static EventSystem current { get { return s_Current; } set { s_Current = value; } }

        protected virtual void OnEnable() { if (s_Current == null) s_Current = this; }
        protected virtual void OnDisable() { if (s_Current == this) s_Current = null; }

        // No pointer exists in the stand-in, so it is never over a UI object.
        public bool IsPointerOverGameObject() { return false; }
        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
