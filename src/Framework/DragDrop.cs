using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Windows.DragItems;
using PELDEBEX.Client.Framework.Windows.ListView;

namespace PELDEBEX.Client.DragDrop
{
    [Flags]
    public enum DragDropActionType
    {
        DragDropMove = 1,
        DragDropLink = 2,
        DragDropCopy = 4
    }

    /// <summary>
    /// An object dragged from a panel, with the actions its source allows.
    /// </summary>
    public interface IDragItem
    {
        DragDropActionType DragDropAction { get; }
    }

    /// <summary>
    /// Rows dragged from a list of T.
    /// </summary>
    public class DragItem<T> : IDragItem
    {
        public DragDropActionType DragDropAction { get; set; }
        public IList<T> ListViews { get; set; } = new List<T>();
    }

    public static class Facade
    {
        /// <summary>
        /// A file list gives an OleFileDragItem, else the object that the data holds, else null.
        /// </summary>
        public static object GetDragObject(IDataObject data)
        {
            if (data.GetDataPresent(DataFormats.FileDrop)) return new OleFileDragItem();
            return data.GetFormats().Select(f => data.GetData(f)).FirstOrDefault(o => o != null);
        }

        /// <summary>
        /// The type of the drag object on the clipboard, or null.
        /// </summary>
        public static Type GetDragObjectType(CtrlListView control)
        {
            var data = Clipboard.GetDataObject();
            return (data == null) ? null : GetDragObject(data)?.GetType();
        }
    }
}

namespace PELDEBEX.Client.Framework.DragDrop
{
    public class ListViewParam
    {
    }
}

namespace PELDEBEX.Client.Framework.Main.BusinessPanel.DragItems
{
    using PELDEBEX.Client.DragDrop;

    /// <summary>
    /// Entities dragged from another panel.
    /// </summary>
    public class EntityDragItem : IDragItem
    {
        public DragDropActionType DragDropAction { get; set; }
        public EntityType EntityType { get; set; }
    }

    public class EntityFromProjectDragItem : EntityDragItem
    {
    }

    public class ProjectToEntityDragItem : EntityDragItem
    {
    }
}

namespace PELDEBEX.Client.Framework.Windows.DragItems
{
    public class OleFileDragItem
    {
    }
}

namespace PELDEBEX.Client.Framework.Main.Form.FileView
{
    public class OutlookAttachmentDragItem
    {
    }

    public class UrlTextDragItem
    {
    }
}

namespace PELDEBEX.Client.Framework.Email.Action.EventArgs
{
    public class NewEmailEventArgs
    {
        public bool IsKnown { get; set; }
    }
}

namespace PELDEBEX.Client.Framework.Calendar.Action.EventArgs
{
    public class NewCalendarEventArgs
    {
    }
}

namespace PELDEBEX.Client.Framework.Scan.LogPanel.EventArgs
{
    public class NewScanEventArgs
    {
    }
}

namespace PELDEBEX.Client.Framework.Documents.DocumentDepot.EventArgs
{
    public class DepotItem
    {
    }
}
