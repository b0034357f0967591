// Stand-in for the Unity engine: the UI event system's handler interfaces and event data.
namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Called when the layout of this object is rebuilt (LayoutRebuilder).
		/// </summary>
		protected internal virtual void OnRectTransformDimensionsChange()
		{
		}
	}

	public class PointerEventData
	{
		public Vector2 scrollDelta;

		public bool IsScrolling()
		{
			return scrollDelta.sqrMagnitude > 0.0f;
		}
	}

	public interface IPointerEnterHandler
	{
		void OnPointerEnter(PointerEventData _event_data);
	}

	public interface IPointerExitHandler
	{
		void OnPointerExit(PointerEventData _event_data);
	}

	public interface IScrollHandler
	{
		void OnScroll(PointerEventData _event_data);
	}

	public interface IBeginDragHandler
	{
		void OnBeginDrag(PointerEventData _event_data);
	}

	public interface IEndDragHandler
	{
		void OnEndDrag(PointerEventData _event_data);
	}
}
