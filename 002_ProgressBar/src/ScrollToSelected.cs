using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


[RequireComponent(typeof(ScrollRect))]
public class ScrollToSelected : MonoBehaviour
{
    ScrollRect m_ScrollRect;

    RectTransform m_RectTransform;
    RectTransform m_ContentRectTransform;
    RectTransform m_SelectedRectTransform;
    GameManager gameManager;
    public float scrollSpeed = 10f;

    void Awake()
    {
        gameManager = Object.FindObjectOfType<GameManager>();
        m_ScrollRect = GetComponent<ScrollRect>();
        // Rect of the scroll view
        m_RectTransform = GetComponent<RectTransform>();

        // The rect which is contained in the scroll view
        m_ContentRectTransform = m_ScrollRect.content;
    }

    void Update()
    {
        UpdateScrollToSelected();
    }

    void UpdateScrollToSelected()
    {
        var m_Selected = EventSystem.current.currentSelectedGameObject;

        // Nothing selected by event system, early out.
        if (m_Selected == null)
            return;



        // Selected object was not in the content, so this behavior doesn't care about it.
        if (m_Selected.transform.parent != m_ContentRectTransform.transform)
            return;

        if (!m_Selected.name.Contains("Item"))
            return;

        if (Input.GetMouseButton(0))
        {
            if (EventSystem.current.currentSelectedGameObject != null)
            {
            EventSystem.current.SetSelectedGameObject(null);
            gameManager.lastSelect = null;
            }
            return;
        }
        if (m_Selected.GetComponent<AmISelected>() != null && m_Selected.GetComponent<AmISelected>().pointerOnMe == true)
            return;

       

        m_SelectedRectTransform = m_Selected.GetComponent<RectTransform>();
        var selectedPosition = (Vector2)m_RectTransform.localPosition - (Vector2)m_SelectedRectTransform.localPosition;

        // Find the difference in heights that we need to scroll
        // Note: We won't need to scroll horizontally, as the content will
        // only ever have a width equal to the scroll view.
        var maxScrollHeight = m_ContentRectTransform.rect.height - m_RectTransform.rect.height;

        // scoll = content pos + difference from top of scroll view to center of item
        var scrollHeight = m_ContentRectTransform.rect.height - selectedPosition.y;
        var scrollPos = m_ScrollRect.normalizedPosition.y * maxScrollHeight;

        // max of the currently viewable area at the bottom
        var maxViewableY = scrollPos - m_SelectedRectTransform.rect.height / 2 + m_RectTransform.rect.height;

        // min of the currently viewable area at the top
        var minViewableY = scrollPos + m_SelectedRectTransform.rect.height / 2 + m_SelectedRectTransform.rect.height;

        if (scrollHeight > maxViewableY)
        {
            // Too low, scroll down
            var diff = scrollHeight - maxViewableY;
            var newScroll = scrollPos + diff;
            var normalizedScroll = newScroll / maxScrollHeight;
            if (normalizedScroll != float.PositiveInfinity)
            {
                m_ScrollRect.normalizedPosition = new Vector2(0, normalizedScroll);
            }
        }
        else if (scrollHeight < minViewableY)
        {
            var diff = scrollHeight - minViewableY;
            var newScroll = scrollPos + diff;
            var normalizedScroll = newScroll / maxScrollHeight;
            if (normalizedScroll != float.PositiveInfinity)
            {
                m_ScrollRect.normalizedPosition = new Vector2(0, normalizedScroll);
            }
        }
    }
}
