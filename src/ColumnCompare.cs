#region using
using System;
using System.Collections;
using System.Windows.Forms;
#endregion

namespace GzManager
{
    /// <summary>
    /// Compares two ListViewItems on the text of column currentColumn; Descending reverses the order.
    /// </summary>
    public class ColumnCompare : IComparer
    {
        public SortOrder sortOrder = SortOrder.Ascending;
        public int currentColumn = 0;

        public int Compare(object x, object y)
        {
            ListViewItem itemX = (ListViewItem)x;
            ListViewItem itemY = (ListViewItem)y;

            int result = String.Compare(itemX.SubItems[currentColumn].Text, itemY.SubItems[currentColumn].Text);

            return (sortOrder == SortOrder.Descending) ? -result : result;
        }
    }
}
