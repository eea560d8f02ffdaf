// Stand-in for Unity's UnityEngine.EventSystems (uGUI input events): the pointer handler
// interfaces a component implements, the event data passed to them and the trigger types. The
// handlers are plain methods, so a press reaches them by SendMessage (OnPointerDown,
// OnPointerUp, OnPointerClick) as the host sends it; the event data may then be null.
namespace UnityEngine.EventSystems
{
    public enum EventTriggerType { PointerDown, PointerUp, PointerClick }

    public class PointerEventData
    {
    }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}
