/*
 * Swaps a button's background sprite and recolours its label text or content image as the pointer
 * enters and leaves, as interactivity changes, or as an outside caller forces the hover look. Each
 * of these changes sets a flag and then calls one refresh routine that rebuilds every visual from
 * the flags. Hover sounds play only while the button is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HoverButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler 
{
    [SerializeField]
	private Image m_Image;

    [SerializeField]
    private Image m_ContentImage;

    [SerializeField]
    private Text m_Text;

    [SerializeField]
    private Sprite m_HoverSprite;

    [SerializeField]
    private Sprite m_DisableSprite;

    private Button m_Button;
    private Sprite m_StartSprite;
    /// <summary>
    /// Taken in Awake from the text, else from the content image, and restored when not hovered.
    /// </summary>
    private Color m_StartTextColor;
    private bool m_PointerEnteredOverride;
    private bool m_PointerEntered;
    private bool m_Disabled;

    private void Awake() 
    {
        m_Button = GetComponent<Button>();
        // The starting sprite is the idle look that the refresh restores once the pointer leaves.
        m_StartSprite = m_Image.sprite;

        if (m_Text != null) 
        {
            m_StartTextColor = m_Text.color;
        }
        else if (m_ContentImage != null) 
        {
            m_StartTextColor = m_ContentImage.color;
        }
    }

    void OnDisable() 
    {
        // The button is not shown as hovered when it comes back; the override flag is kept.
        m_PointerEntered = false;
        RefreshVisual();
    }

    public void OnPointerEnter(PointerEventData _data) 
    {
        if (!m_Disabled) 
        {
            AudioEvents.GetInstance().ButtonHoverOver();
        }
        
        // The flag is tracked even while disabled, so re-enabling shows the true hover state.
        m_PointerEntered = true;
        RefreshVisual();
    }
	
	public void OnPointerExit(PointerEventData _data) 
    {
        if (!m_Disabled) 
        {
            AudioEvents.GetInstance().ButtonHoverOut();
        }

        m_PointerEntered = false;
        RefreshVisual();
    }

    public void SetInteractable(bool _interactable) 
    {
        if (m_Button != null) 
        {
            m_Button.interactable = _interactable;
        }

        m_Disabled = !_interactable;
        RefreshVisual();
    }

    public void SetPointerEnteredOverride(bool _override) 
    {
        m_PointerEnteredOverride = _override;
        RefreshVisual();
    }

    private void RefreshVisual() 
    {
        Sprite imageSprite = null;
        Color imageColor = Color.white;
        Color textColor = Color.white;

        // Disabled beats hover and override. A disabled, hovered button gets the disable sprite,
        // and both colours drop to 0.15 alpha.
        if (m_Disabled) 
        {
            imageSprite = m_DisableSprite;
            imageColor = new Color(1.0f, 1.0f, 1.0f, 0.15f);
            textColor = new Color(m_StartTextColor.r, m_StartTextColor.g, m_StartTextColor.b, 0.15f);
        }
        else 
        {
            imageColor = Color.white;

            // A real pointer or the override alone is enough for the hover look.
            if (m_PointerEntered || m_PointerEnteredOverride) 
            {
                textColor = UIUtil.s_BlackColor;
                imageSprite = m_HoverSprite;
            }
            else 
            {
                textColor = m_StartTextColor;
                imageSprite = m_StartSprite;
            }
        }
		
        m_Image.sprite = imageSprite;
        m_Image.color = imageColor;

        if (m_ContentImage != null) 
        {
            m_ContentImage.color = textColor;
        }

        if (m_Text != null) 
        {
            m_Text.color = textColor;
        }
    }
}
