/*
 * Provides a list panel that a subclass fills with one kind of entity: the subclass supplies the
 * entities, a bind item for each, the comparer, the enabled commands, the content items of a
 * selection and the drop effects. The base class builds the tool strip, context menu and list
 * around them. LoadEntities records the parent entity and relation, wraps each entity and shows
 * the rows in the comparer's order; the sort buttons change that comparer through _Sort. Menu
 * opening, selection changes and drags ask the subclass again with the recorded parent, so
 * LoadEntities must come first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using PELDEBEX.Client.DragDrop;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.DragDrop;
using PELDEBEX.Client.Framework.Entity.EntityPanel.Types;
using PELDEBEX.Client.Framework.Windows.ListView;
using PELDEBEX.Client.Icon;

namespace PELDEBEX.Client.Framework.Entity.EntityPanel.Types
{
    /// <summary>
    /// MainForm names each content tab after one of these values through ToString, so renaming a
    /// value renames its tab.
    /// </summary>
    public enum ItemType
    {
        ItemFile,
        ItemEmail,
        ItemTask,
        ItemSchedule,
        ItemNote,
        ItemScan,
        ItemObject,
        ItemWebPage
    }

    /// <summary>
    /// Which commands of a panel's context menu are enabled.
    /// </summary>
    public class PanelMenus
    {
        /// <summary>
        /// Every property must be a bool: the panel's constructor makes one menu item named after
        /// each property, and _MenuOpening finds each item by that name and casts the property's
        /// value to bool for its Enabled state.
        /// </summary>
        public bool NewEmail { get; set; }
        public bool NewAppointment { get; set; }
        public bool NewNote { get; set; }
        public bool NewOpportunity { get; set; }
        public bool NewBulkEmail { get; set; }
        public bool NewLetter { get; set; }
        public bool NewPhoneCall { get; set; }
        public bool NewTask { get; set; }
        public bool NewTaskWorkflow { get; set; }
        public bool ShowMap { get; set; }
        public bool ShowWebsite { get; set; }
        public bool ShowSummary { get; set; }
        public bool BulkEmailAnalytics { get; set; }
        public bool EnableDisable { get; set; }
        public bool ShowDisabled { get; set; }
        public bool Add { get; set; }
        public bool Edit { get; set; }
        public bool EditStatus { get; set; }
        public bool EditPercentComplete { get; set; }
        public bool Delete { get; set; }
        public bool Cut { get; set; }
        public bool Copy { get; set; }
        public bool CopyDetails { get; set; }
        public bool CopyEmailAddress { get; set; }
        public bool Paste { get; set; }
        public bool PrintDetails { get; set; }
        public bool AddToProject { get; set; }
    }
}

namespace PELDEBEX.Client.Framework.Windows.ListView
{
    using PELDEBEX.Client.Framework.Entity.EntityPanel;

    /// <summary>
    /// SelectedEntities expects each row's Tag to be an IListViewBindItem, as _ShowItems sets it; a
    /// row with another Tag makes the cast throw.
    /// </summary>
    public class CtrlListView : System.Windows.Forms.ListView
    {
        /// <summary>
        /// The bind items of the selected rows.
        /// </summary>
        public IList<IListViewBindItem> SelectedEntities =>
            SelectedItems.Cast<ListViewItem>().Select(i => (IListViewBindItem)i.Tag).ToList();
    }
}

namespace PELDEBEX.Client.Framework.Entity.EntityPanel
{
    /// <summary>
    /// A row of a panel's list.
    /// </summary>
    public interface IListViewBindItem
    {
        string Text { get; }
        int ImageIndex { get; }
        /// <summary>
        /// Settable so that LoadEntities can fill a bind item made empty by _NewBindItem.
        /// </summary>
        IEntityItem Entity { get; set; }
    }

    public abstract class EntityBindItem<T> : IListViewBindItem where T : IEntityItem
    {
        public T EntityItem { get; set; }

        public abstract string Text { get; }

        public abstract int ImageIndex { get; }

        /// <summary>
        /// Exposes EntityItem as IEntityItem; setting an entity that is not a T throws
        /// InvalidCastException.
        /// </summary>
        public IEntityItem Entity
        {
            get => EntityItem;
            set => EntityItem = (T)value;
        }
    }

    /// <summary>
    /// _ShowItems orders the rows with Compare; the tool strip buttons change the properties below
    /// and then call SaveConfig.
    /// </summary>
    public abstract class EntityComparer : IComparer<IListViewBindItem>
    {
        public SortOrder SortOrder { get; set; }
        public bool ShowTypeOptions { get; set; }
        public bool ShowType { get; set; }
        public bool SortByType { get; set; }

        public abstract int Compare(IListViewBindItem x, IListViewBindItem y);

        public abstract void SaveConfig();
    }

    /// <summary>
    /// A tool bar button that stays pressed while Down.
    /// </summary>
    public class PanelToolButton : ToolStripButton
    {
        public PanelToolButton(string text) : base(text)
        {
        }

        /// <summary>
        /// Maps to Checked; CheckOnClick stays false, so a click alone does not press the button,
        /// only code setting Down does.
        /// </summary>
        public bool Down
        {
            get => Checked;
            set => Checked = value;
        }
    }

    /// <summary>
    /// A panel that lists the entities of a parent entity, with sort buttons and a context menu.
    /// </summary>
    public abstract class CtrlEntityListViewPanel<T> : UserControl where T : IEntityItem
    {
        /// <summary>
        /// _Sort presses Name or Type according to SortByType, and A-Z or Z-A according to
        /// SortOrder.
        /// </summary>
        protected readonly PanelToolButton m_mnuSortName = new PanelToolButton("Name");
        protected readonly PanelToolButton m_mnuSortType = new PanelToolButton("Type");
        protected readonly PanelToolButton m_mnuSortAsc = new PanelToolButton("A-Z");
        protected readonly PanelToolButton m_mnuSortDsc = new PanelToolButton("Z-A");
        private readonly PanelToolButton m_mnuShowType = new PanelToolButton("Show Type");
        /// <summary>
        /// AllowDrop lets the DragEnter and DragOver handlers be raised; HideSelection is off so
        /// the selection stays marked while focus is elsewhere.
        /// </summary>
        private readonly CtrlListView m_listView = new CtrlListView
        {
            Dock = DockStyle.Fill,
            AllowDrop = true,
            View = View.List,
            HideSelection = false,
            SmallImageList = ControlIconList.Images
        };

        private readonly IMultiPanel m_parent;
        /// <summary>
        /// Replaced, not cleared, by each LoadEntities; kept in load order and sorted only when
        /// _ShowItems displays it.
        /// </summary>
        private List<IListViewBindItem> m_bindItems = new List<IListViewBindItem>();

        protected CtrlEntityListViewPanel(IMultiPanel parent)
        {
            m_parent = parent;
            var toolStrip = new ToolStrip();
            toolStrip.Items.AddRange(new ToolStripItem[]
            {
                m_mnuSortName, m_mnuSortType, m_mnuSortAsc, m_mnuSortDsc, m_mnuShowType
            });
            // The Fill-docked list is added before the tool strip, which docks to the top by
            // default; WinForms docks the last-added control first, so the strip takes its band
            // and the list fills the rest.
            Controls.Add(m_listView);
            Controls.Add(toolStrip);
            // Each button hands _Sort the one change it makes: Name and Type set SortByType, A-Z
            // and Z-A set SortOrder, Show Type flips ShowType.
            m_mnuSortName.Click += (sender, e) => _Sort(c => c.SortByType = false);
            m_mnuSortType.Click += (sender, e) => _Sort(c => c.SortByType = true);
            m_mnuSortAsc.Click += (sender, e) => _Sort(c => c.SortOrder = SortOrder.Ascending);
            m_mnuSortDsc.Click += (sender, e) => _Sort(c => c.SortOrder = SortOrder.Descending);
            m_mnuShowType.Click += (sender, e) => _Sort(c => c.ShowType = !c.ShowType);

            var menu = new ContextMenuStrip();
            foreach (var property in typeof(PanelMenus).GetProperties())
            {
                // Name is set so that menu.Items[name] finds the item by property name, here and
                // in _MenuOpening.
                menu.Items.Add(new ToolStripMenuItem(property.Name) { Name = property.Name });
            }
            menu.Opening += _MenuOpening;
            menu.Items[nameof(PanelMenus.Delete)].Click += _DeleteClick;
            menu.Items[nameof(PanelMenus.EnableDisable)].Click += _EnableDisableClick;
            m_listView.ContextMenuStrip = menu;
            // Raised for each row whose selection changes, so the parent is told again at every
            // step of a multi-row change; the last call matches the final selection.
            m_listView.SelectedIndexChanged += (sender, e) =>
                m_parent.ShowContentItems(_GetPanelContentItems(ParentEntity, ParentRelation, _SelectedEntities()));
            // DragEnter shares the handler so the effect is set as soon as a drag comes in, not
            // only once it moves.
            m_listView.DragEnter += _DragOver;
            m_listView.DragOver += _DragOver;
        }

        /// <summary>
        /// Set only by LoadEntities; null when the panel lists entities with no parent, as MainForm
        /// loads it.
        /// </summary>
        public IEntityItem ParentEntity { get; private set; }

        public EntityRelationType ParentRelation { get; private set; }

        public IDictionary<EntityType, IList<EntityRelationType>> ChildPanelRelations => _GetChildPanelRelations();

        public abstract EntityType PanelEntityType { get; }

        public abstract EntityType ChildPanelDefaultEntityType { get; }

        public abstract EntityRelationType ChildPanelDefaultRelationType { get; }

        /// <summary>
        /// Called on every sort, load and display, so a change made by _Sort must still be seen in
        /// the comparer the next call returns.
        /// </summary>
        public abstract EntityComparer _GetEntityComparer();

        public abstract IListViewBindItem _NewBindItem();

        /// <summary>
        /// selectedItems is empty when no row is selected.
        /// </summary>
        protected abstract PanelMenus _GetPanelMenus(IEntityItem parentEntity,
            EntityRelationType parentRelation, IList<IEntityItem> selectedItems);

        protected abstract IDictionary<EntityType, IList<EntityRelationType>> _GetChildPanelRelations();

        protected abstract IList<ItemType> _GetPanelContentItems(IEntityItem parentEntity,
            EntityRelationType parentRelation, IList<IEntityItem> selectedItems);

        /// <summary>
        /// destItem is null when the pointer is over no row.
        /// </summary>
        protected abstract DragDropEffects _GetDropEffect(object dropObj, IEntityItem destItem);

        protected abstract IList<T> _LoadEntities(IEntityItem entityItem, EntityRelationType relationType);

        public abstract void DeleteItem(IEntityItem entity);

        protected abstract bool _HidePaste(CtrlListView control, ListViewParam param);

        public abstract void EnableDisable(EntityType entityType, IList<Guid> ids, bool ifDisable);

        /// <summary>
        /// List the entities of the parent entity through the relation.
        /// </summary>
        public void LoadEntities(IEntityItem parentEntity, EntityRelationType parentRelation)
        {
            ParentEntity = parentEntity;
            ParentRelation = parentRelation;
            m_bindItems = new List<IListViewBindItem>();
            foreach (var entity in _LoadEntities(parentEntity, parentRelation))
            {
                // A new bind item for each entity, made by the subclass and then given its entity.
                var bindItem = _NewBindItem();
                bindItem.Entity = entity;
                m_bindItems.Add(bindItem);
            }
            // Only the Show Type button's state is set here; the four sort buttons change only
            // through _Sort.
            m_mnuShowType.Visible = _GetEntityComparer().ShowTypeOptions;
            m_mnuShowType.Down = _GetEntityComparer().ShowType;
            _ShowItems();
        }

        /// <summary>
        /// Change the comparer, press the buttons that match it, save it and show the list again.
        /// The comparer reads the saved settings, so they are saved before sorting.
        /// </summary>
        private void _Sort(Action<EntityComparer> change)
        {
            var comparer = _GetEntityComparer();
            change(comparer);
            // For example, Z-A sets SortOrder to Descending, which releases A-Z and presses Z-A,
            // while Name and Type stay as they were.
            m_mnuSortName.Down = !comparer.SortByType;
            m_mnuSortType.Down = comparer.SortByType;
            m_mnuSortAsc.Down = (comparer.SortOrder == SortOrder.Ascending);
            m_mnuSortDsc.Down = (comparer.SortOrder == SortOrder.Descending);
            m_mnuShowType.Down = comparer.ShowType;
            comparer.SaveConfig();
            _ShowItems();
        }

        private IList<IEntityItem> _SelectedEntities()
        {
            return m_listView.SelectedEntities.Select(b => b.Entity).ToList();
        }

        /// <summary>
        /// Enable the commands that the selection allows; hide Paste where it may not paste.
        /// </summary>
        private void _MenuOpening(object sender, CancelEventArgs e)
        {
            var menu = (ContextMenuStrip)sender;
            // Asked anew each time the menu opens, so the states follow the current selection and
            // parent.
            var menus = _GetPanelMenus(ParentEntity, ParentRelation, _SelectedEntities());
            foreach (var property in typeof(PanelMenus).GetProperties())
            {
                menu.Items[property.Name].Enabled = (bool)property.GetValue(menus);
            }
            // Visibility is separate from Enabled: a hidden Paste is not shown even when
            // PanelMenus enables it.
            menu.Items[nameof(PanelMenus.Paste)].Visible = !_HidePaste(m_listView, new ListViewParam());
        }

        private void _DeleteClick(object sender, EventArgs e)
        {
            foreach (var entity in _SelectedEntities())
            {
                // Each entity goes to the subclass's DeleteItem; the reload under the same parent
                // then drops the deleted rows and clears the selection.
                DeleteItem(entity);
            }
            LoadEntities(ParentEntity, ParentRelation);
        }

        /// <summary>
        /// Disable the selection when its first entity is enabled, else enable it.
        /// </summary>
        private void _EnableDisableClick(object sender, EventArgs e)
        {
            var selected = _SelectedEntities();
            // An empty selection returns here, before selected[0] is read.
            if (selected.Count == 0) return;
            // The first entity decides for all: with Website enabled and another selected row
            // disabled, ifDisable is !false, true, and both become disabled.
            EnableDisable(PanelEntityType, selected.Select(s => s.Id).ToList(), !selected[0].Disabled);
            LoadEntities(ParentEntity, ParentRelation);
        }

        /// <summary>
        /// The effect of dropping the dragged object on the entity under the pointer, or on no
        /// entity.
        /// </summary>
        private void _DragOver(object sender, DragEventArgs e)
        {
            var dropObj = Facade.GetDragObject(e.Data);
            // Data with no file list and no format holding a non-null object gives no drop, and
            // the hit test is skipped.
            if (dropObj == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            // DragEventArgs carries screen coordinates; GetItemAt needs client ones.
            var point = m_listView.PointToClient(new Point(e.X, e.Y));
            var row = m_listView.GetItemAt(point.X, point.Y);
            // Over empty space row is null, so null reaches _GetDropEffect as the destination.
            e.Effect = _GetDropEffect(dropObj, ((IListViewBindItem)row?.Tag)?.Entity);
        }

        /// <summary>
        /// Show the bind items in the comparer's order, disabled ones in grey.
        /// </summary>
        private void _ShowItems()
        {
            m_listView.BeginUpdate();
            m_listView.Items.Clear();
            // OrderBy is a stable sort, so items the comparer calls equal keep their load order.
            foreach (var bindItem in m_bindItems.OrderBy(b => b, _GetEntityComparer()))
            {
                // Tag links the row back to its bind item, which SelectedEntities and _DragOver
                // read.
                m_listView.Items.Add(new ListViewItem(bindItem.Text, bindItem.ImageIndex)
                {
                    Tag = bindItem,
                    ForeColor = bindItem.Entity.Disabled ? SystemColors.GrayText : m_listView.ForeColor
                });
            }
            m_listView.EndUpdate();
        }
    }
}
