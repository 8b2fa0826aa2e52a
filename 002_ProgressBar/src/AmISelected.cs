/*
 * Tracks whether this UI element holds event-system selection and whether the pointer is over it.
 * Hover changes apply at once, but selection changes wait until LateUpdate.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AmISelected : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerEnterHandler, IPointerExitHandler
{
    public bool selected = false;
    public bool pointerOnMe = false;
    /// <summary>
    /// Pending selection change: 0 is none, 1 clears selected and 2 sets it. A later event in the
    /// same frame overwrites an earlier one.
    /// </summary>
    private int setAtEndOfFrame = 0;

    // Update is called once per frame
    void LateUpdate()
    {
        if (setAtEndOfFrame == 1)
        {
            selected = false;
            setAtEndOfFrame = 0;

        } else if (setAtEndOfFrame == 2)
        {
            selected = true;
            setAtEndOfFrame = 0;
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        setAtEndOfFrame = 2;
    }

    public void OnDeselect(BaseEventData eventData)
    {
        setAtEndOfFrame = 1;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        pointerOnMe = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        pointerOnMe = false;
    }
}
