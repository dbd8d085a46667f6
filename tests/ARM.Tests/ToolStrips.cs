using System.Windows.Forms;

namespace ARM.Tests
{
    /// <summary>
    /// Tool-strip items by name, through their drop-downs (Mono's Items.Find does not look into
    /// them), clicked as a user clicks them.
    /// </summary>
    static class ToolStrips
    {
        public static void Click(ToolStrip tools, string name) => FindItem(tools.Items, name).PerformClick();

        public static ToolStripItem FindItem(ToolStripItemCollection items, string name)
        {
            foreach (ToolStripItem item in items)
            {
                if (item.Name == name)
                    return item;
                var inner = item is ToolStripDropDownItem dd ? FindItem(dd.DropDownItems, name) : null;
                if (inner != null)
                    return inner;
            }
            return null;
        }
    }
}
