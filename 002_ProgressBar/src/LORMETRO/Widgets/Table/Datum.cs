using System.Collections.Generic;

namespace LORMETRO.Widgets.Table
{
    /// <summary>
    /// One row's data: its key and one element per column.
    /// </summary>
    public class Datum
    {
        /// <summary>The row's key; the game uses the row index as text.</summary>
        public string uid;

        /// <summary>The cell values, in column order.</summary>
        public ElementList elements = new ElementList();

        /// <summary>A body row's datum with this key and no elements yet.</summary>
        public static Datum Body(string uid)
        {
            return new Datum { uid = uid };
        }
    }

    /// <summary>
    /// A datum's elements; Add(string) appends a cell value.
    /// </summary>
    public class ElementList : List<Element>
    {
        /// <summary>Appends an element holding the value.</summary>
        public void Add(string value)
        {
            Add(new Element { value = value });
        }
    }

    /// <summary>
    /// One cell's value: text for a text column, a sprite-map key for an image column.
    /// </summary>
    public class Element
    {
        /// <summary>The value shown; the table redraws it every frame.</summary>
        public string value;
    }
}
