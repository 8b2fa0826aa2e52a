// Stand-in for Endgame.ListView (a list-view widget): the types the game's list-selection handler names,
// a list view's selected items and their sub-items.
using System.Collections.Generic;

namespace Endgame
{
    public class ListView
    {
        public sealed class SelectedListViewItemCollection : List<ListViewItem> { }

        public readonly SelectedListViewItemCollection SelectedItems = new SelectedListViewItemCollection();
    }

    public class ListViewItem
    {
        public sealed class ListViewSubItem
        {
            public string Text;
        }

        public int Index;
        public readonly List<ListViewSubItem> SubItems = new List<ListViewSubItem>();
    }
}
