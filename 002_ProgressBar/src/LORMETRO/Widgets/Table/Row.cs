using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LORMETRO.Widgets.Table
{
    /// <summary>
    /// A row on screen, drawing its datum's elements into its cells.
    /// </summary>
    public class Row : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>The datum shown; for body rows, the table's data at the row's index.</summary>
        public Datum datum;

        internal Table table;
        internal Image background;
        internal readonly List<Image> cells = new List<Image>();
        internal readonly List<Component> contents = new List<Component>();

        /// <summary>The pointer is over the row: it takes the hover colour.</summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            table.Hover(this);
        }

        /// <summary>The pointer has left the row.</summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            if (table.hovered == this) table.Hover(null);
        }
    }
}
