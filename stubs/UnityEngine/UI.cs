// Stand-in for the Unity engine: the UI components, holding their values; there is no layout or drawing.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		private static Material s_DefaultMaterial;

		[SerializeField] private Color m_Color = Color.white;
		[SerializeField] private Material m_Material;

		public Color color { get { return m_Color; } set { m_Color = value; } }

		/// <summary>
		/// Without a material of its own, a graphic uses the shared default UI material, as in Unity.
		/// </summary>
		public Material material
		{
			get
			{
				if (m_Material != null)
				{
					return m_Material;
				}
				if (s_DefaultMaterial == null)
				{
					s_DefaultMaterial = new Material();
					s_DefaultMaterial.name = "Default UI Material";
				}
				return s_DefaultMaterial;
			}
			set { m_Material = value; }
		}
	}

	public class Text : Graphic
	{
		[SerializeField] private string m_Text = string.Empty;

		public string text { get { return m_Text; } set { m_Text = value; } }
	}

	public class Image : Graphic
	{
		[SerializeField] private Sprite m_Sprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] private bool m_Interactable = true;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
	}

	public class Button : Selectable
	{
		[SerializeField] private UnityEvent m_OnClick = new UnityEvent();

		public UnityEvent onClick { get { return m_OnClick; } }
	}

	public class ScrollRect : UIBehaviour
	{
		[SerializeField] private float m_ScrollSensitivity = 1.0f;

		private Vector2 m_NormalizedPosition;

		public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
		public Vector2 normalizedPosition { get { return m_NormalizedPosition; } set { m_NormalizedPosition = value; } }
	}

	public static class LayoutRebuilder
	{
		/// <summary>
		/// Sizes are not computed here, so a rebuild only tells the root's UI behaviours that their
		/// dimensions may have changed, as a real rebuild would.
		/// </summary>
		public static void ForceRebuildLayoutImmediate(RectTransform _layout_root)
		{
			foreach (Component component in _layout_root.gameObject.m_ComponentList)
			{
				(component as UIBehaviour)?.OnRectTransformDimensionsChange();
			}
		}
	}
}
