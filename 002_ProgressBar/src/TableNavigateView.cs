using UnityEngine;
using UnityEngine.UI;

public partial class TableNavigate
{
    /// <summary>
    /// Scrolls the table body: 0 to the top, 1 to the bottom, 2 just far enough to bring the selected row into view.
    /// </summary>
    void CenterView(int where)
    {
        ScrollRect body = table.bodyScroller;
        float view = ((RectTransform)body.transform).rect.height;
        float room = body.content.rect.height - view;
        float pos = where == 1 ? 0f : 1f;
        int i = table.data.IndexOf(table.selectedDatum);
        if (where == 2 && room > 0f)
        {
            pos = body.normalizedPosition.y;
            if (i >= 0 && i < table.rows.Count)
            {
                // Normalized 1 is the top; the content scrolled by (1 - pos) * room from there.
                var row = (RectTransform)table.rows[i].transform;
                float top = -row.localPosition.y;
                float scrolled = Mathf.Clamp((1f - pos) * room, top + row.rect.height - view, top);
                pos = 1f - Mathf.Clamp(scrolled, 0f, room) / room;
            }
        }
        body.normalizedPosition = new Vector2(body.normalizedPosition.x, pos);
        body.verticalScrollbar.value = pos;
    }
}
