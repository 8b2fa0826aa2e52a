/*
 * Asks its Table to redo layout later whenever the body's width changes. Init must run before the
 * first dimension change, because the handler reads both rt and table.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LORMETRO.Widgets.Table
{
    public class BodyRect : UIBehaviour
    {
        private Table _table;

        private RectTransform _rt;
        public bool isMeasured;
        public float lastWidth;

        public Table table => _table;

        public RectTransform rt => _rt;

        public void Init(Table t, RectTransform rt)
        {
            _table = t;
            _rt = rt;
        }

        protected override void OnRectTransformDimensionsChange()
        {
            // The first call always passes. Later calls pass only on a new width, so height-only
            // changes never dirty the table.
            if (!isMeasured || lastWidth != rt.rect.width)
            {
                lastWidth = rt.rect.width;
                base.OnRectTransformDimensionsChange();
                table.DirtyLater();
            }

            isMeasured = true;
        }
    }
}
