using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LORMETRO.Widgets.Table
{
    /// <summary>
    /// A table: a header row from the columns over a scrolling body with one row per datum and one cell per column
    /// (text, or an image named by a key of the sprite map). One cell is selected at a time.
    /// </summary>
    public class Table : UIBehaviour
    {
        /// <summary>Height of the header and of each row.</summary>
        public float rowHeight = 20f;

        /// <summary>Seconds a row's colour takes to follow selection and hover (0: at once).</summary>
        public float rowAnimationDuration = 0.15f;

        /// <summary>Background of the selected cell, of the selected row and of the row under the pointer.</summary>
        public Color cellSelectColor = new Color(1f, 1f, 1f, 0.3f), rowSelectColor = new Color(1f, 1f, 1f, 0.2f), rowHoverColor = new Color(1f, 1f, 1f, 0.1f);

        /// <summary>The rows' data; rows[i] shows data[i].</summary>
        public List<Datum> data = new List<Datum>();

        /// <summary>The body rows, built by StartRenderEngine.</summary>
        public List<Row> rows = new List<Row>();

        /// <summary>The header row; its datum holds the column headers.</summary>
        public Row headerRow;

        /// <summary>The scrolling body holding the rows (built by the table).</summary>
        public ScrollRect bodyScroller;

        /// <summary>The selected row's datum (null: nothing selected) and the selected column.</summary>
        public Datum selectedDatum;
        public int selectedColumn;

        internal Row hovered;

        private sealed class Column
        {
            public string header;
            public Font font;
            public bool image;
            public float min, max;
        }

        private readonly List<Column> _columns = new List<Column>();
        private Action<Datum> _onSelect, _onHover;
        private Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();
        private RectTransform _header;
        private bool _dirty;

        /// <summary>Removes the rows, the columns, the data and the selection.</summary>
        public void ResetTable()
        {
            if (headerRow) Destroy(headerRow.gameObject);
            foreach (Row r in rows) Destroy(r.gameObject);
            headerRow = hovered = null;
            rows.Clear();
            data.Clear();
            _columns.Clear();
            selectedDatum = null;
            selectedColumn = 0;
        }

        /// <summary>Adds a column of text cells (font null: the default) between minWidth and maxWidth wide.</summary>
        public void AddTextColumn(string header, Font font, float minWidth, float maxWidth)
        {
            _columns.Add(new Column { header = header, font = font, min = minWidth, max = maxWidth });
        }

        /// <summary>Adds a column of image cells; the header's text takes the font (null: the default).</summary>
        public void AddImageColumn(string header, Font font, float minWidth, float maxWidth)
        {
            _columns.Add(new Column { header = header, font = font, image = true, min = minWidth, max = maxWidth });
        }

        /// <summary>
        /// Sets the callback fired when a cell is selected, the sprites the image cells name by key, whether the body
        /// shows its scrollbar, and a callback for the row the pointer enters.
        /// </summary>
        public void Initialize(Action<Datum> onSelect, Dictionary<string, Sprite> sprites = null, bool showScrollbar = true, Action<Datum> onHover = null)
        {
            _onSelect = onSelect;
            _onHover = onHover;
            _sprites = sprites ?? new Dictionary<string, Sprite>();
            Frame();
            bodyScroller.verticalScrollbar.gameObject.SetActive(showScrollbar);
        }

        /// <summary>Builds the header from the columns and one row per datum, all at once.</summary>
        public void StartRenderEngine()
        {
            Frame();
            if (headerRow) Destroy(headerRow.gameObject);
            foreach (Row r in rows) Destroy(r.gameObject);
            var head = new Datum();
            foreach (Column c in _columns) head.elements.Add(c.header);
            headerRow = MakeRow(_header, head, true);
            rows = data.Select(d => MakeRow(bodyScroller.content, d, false)).ToList();
            Layout();
            Draw(1f);
        }

        /// <summary>The selected element, or null when nothing is selected.</summary>
        public Element GetSelectedElement()
        {
            return selectedDatum != null && selectedColumn >= 0 && selectedColumn < selectedDatum.elements.Count ? selectedDatum.elements[selectedColumn] : null;
        }

        /// <summary>Selects the cell (datum, column); fire calls the select callback with the datum.</summary>
        public void SetSelected(Datum datum, int column, bool fire)
        {
            selectedDatum = datum;
            selectedColumn = column;
            if (fire) _onSelect?.Invoke(datum);
        }

        /// <summary>Selects the cell at (row, column) of the data; a row out of range selects nothing.</summary>
        public void SetSelected(int row, int column, bool fire)
        {
            if (row >= 0 && row < data.Count) SetSelected(data[row], column, fire);
        }

        /// <summary>Selects the same column one row up, if there is one.</summary>
        public void MoveSelectionUp(bool fire)
        {
            if (selectedDatum != null) SetSelected(data.IndexOf(selectedDatum) - 1, selectedColumn, fire);
        }

        /// <summary>Selects the same column one row down, if there is one.</summary>
        public void MoveSelectionDown(bool fire)
        {
            int i = data.IndexOf(selectedDatum);
            if (i >= 0) SetSelected(i + 1, selectedColumn, fire);
        }

        /// <summary>Lays the table out again on the next frame (its size has changed).</summary>
        public void DirtyLater()
        {
            _dirty = true;
        }

        internal void Hover(Row row)
        {
            hovered = row;
            if (row && row != headerRow) _onHover?.Invoke(row.datum);
        }

        void LateUpdate()
        {
            if (!headerRow) return;
            if (_dirty) Layout();
            Draw(rowAnimationDuration > 0f ? Mathf.Clamp01(Time.deltaTime / rowAnimationDuration) : 1f);
        }

        // Builds the header holder and the scrolling body (content, vertical scrollbar, BodyRect) once.
        private void Frame()
        {
            if (_header) return;
            if (!(transform is RectTransform)) gameObject.AddComponent<RectTransform>();
            _header = Child("Header", transform);
            RectTransform body = Child("Body", transform);
            bodyScroller = body.gameObject.AddComponent<ScrollRect>();
            bodyScroller.content = Child("Content", body);
            bodyScroller.verticalScrollbar = Child("Scrollbar", body).gameObject.AddComponent<Scrollbar>();
            body.gameObject.AddComponent<BodyRect>().Init(this, body);
        }

        private static RectTransform Child(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            return (RectTransform)go.transform;
        }

        private Row MakeRow(Transform parent, Datum datum, bool header)
        {
            RectTransform rt = Child(header ? "Header Row" : "Row " + datum.uid, parent);
            Row row = rt.gameObject.AddComponent<Row>();
            row.table = this;
            row.datum = datum;
            row.background = rt.gameObject.AddComponent<Image>();
            row.background.color = Color.clear;
            foreach (Column c in _columns)
            {
                RectTransform cell = Child("Cell", rt);
                Image bg = cell.gameObject.AddComponent<Image>();
                bg.color = Color.clear;
                row.cells.Add(bg);
                GameObject content = Child("Content", cell).gameObject;
                if (c.image && !header)
                {
                    row.contents.Add(content.AddComponent<Image>());
                    continue;
                }
                Text text = content.AddComponent<Text>();
                text.font = c.font;
                row.contents.Add(text);
            }
            return row;
        }

        // Columns get their minimum width; the width left over is shared out by how far each may still grow.
        private void Layout()
        {
            _dirty = false;
            Rect r = ((RectTransform)transform).rect;
            float top = r.y + r.height;
            float extra = Math.Max(0f, r.width - _columns.Sum(c => c.min));
            float room = _columns.Sum(c => Math.Max(0f, c.max - c.min));
            float[] widths = _columns.Select(c => c.min + (room > 0f ? Math.Min(extra, room) * Math.Max(0f, c.max - c.min) / room : 0f)).ToArray();
            Place(_header, r.x, top, r.width, rowHeight);
            Place((RectTransform)bodyScroller.transform, r.x, top - rowHeight, r.width, r.height - rowHeight);
            Place(bodyScroller.content, 0f, 0f, r.width, rows.Count * rowHeight);
            Place((RectTransform)bodyScroller.verticalScrollbar.transform, r.width - 10f, 0f, 10f, r.height - rowHeight);
            for (int i = -1; i < rows.Count; i++)
            {
                Row row = i < 0 ? headerRow : rows[i];
                Place((RectTransform)row.transform, 0f, i < 0 ? 0f : -i * rowHeight, r.width, rowHeight);
                float x = 0f;
                for (int c = 0; c < row.cells.Count; c++)
                {
                    Place((RectTransform)row.cells[c].transform, x, 0f, widths[c], rowHeight);
                    Place((RectTransform)row.contents[c].transform, 0f, 0f, widths[c], rowHeight);
                    x += widths[c];
                }
            }
        }

        private static void Place(RectTransform t, float x, float y, float w, float h)
        {
            t.pivot = new Vector2(0f, 1f);
            t.localPosition = new Vector3(x, y, 0f);
            t.sizeDelta = new Vector2(w, h);
        }

        // Shows each row's current datum and colours the selection and hover, moving colours by k of the way.
        private void Draw(float k)
        {
            for (int i = -1; i < rows.Count; i++)
            {
                Row row = i < 0 ? headerRow : rows[i];
                if (i >= 0 && i < data.Count) row.datum = data[i];
                bool selected = i >= 0 && row.datum == selectedDatum;
                Color back = selected ? rowSelectColor : i >= 0 && row == hovered ? rowHoverColor : Color.clear;
                row.background.color = Color.Lerp(row.background.color, back, k);
                for (int c = 0; c < row.contents.Count && c < row.datum.elements.Count; c++)
                {
                    string v = row.datum.elements[c].value;
                    if (row.contents[c] is Text t)
                    {
                        t.text = v;
                    }
                    else
                    {
                        var img = (Image)row.contents[c];
                        img.sprite = v != null && _sprites.TryGetValue(v, out Sprite s) ? s : null;
                        img.enabled = img.sprite != null;
                    }
                    row.cells[c].color = selected && c == selectedColumn ? cellSelectColor : Color.clear;
                }
            }
        }
    }
}
