/*
 * Shows the projects linked to a parent entity and decides what the user may do with them.
 * CtrlProjectPanel loads the projects through ProjectDB, turns the current selection into menu
 * states and a list of item panels, and works out drag-drop effects for each kind of dragged
 * object. Most permission checks follow one rule: the owner (OwnerId equal to LoginUserId) passes,
 * and any other user needs the matching AllowItemPanels bit. ProjectComparer orders the rows using
 * settings it reads from DisplaySort and writes back in SaveConfig. ProjectBindItem supplies the
 * icon and text for each row.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Entity.EntityPanel.Types;
using PELDEBEX.Client.Framework.Main.Form.FileView;
using PELDEBEX.Client.Framework.Main.BusinessPanel.DragItems;
using PELDEBEX.Client.Framework.Windows.DragItems;
using PELDEBEX.Client.Framework.Scan.LogPanel.EventArgs;
using PELDEBEX.Client.Framework.Documents.DocumentDepot.EventArgs;
using PELDEBEX.Client.Framework.Email.Action.EventArgs;
using PELDEBEX.Client.Framework.Calendar.Action.EventArgs;
using PELDEBEX.ServerCluster.License;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.DragDrop;
using PELDEBEX.Client.Framework.DragDrop;
using PELDEBEX.Client.Framework.Entity.EntityPanel;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.Framework.Windows.ListView;
using PELDEBEX.Client.Icon;

namespace PELDEBEX.Client.Entity
{
    /// <summary>
    /// List panel for ProjectItem rows. The base class calls the overrides below to load, sort,
    /// bind, and delete entities, and to build menus, child panels, and drop effects.
    /// </summary>
    public class CtrlProjectPanel : CtrlEntityListViewPanel<ProjectItem>
    {
        #region definition


        /// <summary>
        /// One comparer lives for the whole life of the panel, so sort changes made through it
        /// remain in effect between refreshes.
        /// </summary>
        private readonly EntityComparer comparer;

        public CtrlProjectPanel(IMultiPanel parent) : base(parent)
        {
            // The comparer must exist before the menu toggles below, because they copy its
            // SortByType and SortOrder.
            comparer = new ProjectComparer();

            this.m_mnuSortType.Down = comparer.SortByType;
            this.m_mnuSortName.Down = !comparer.SortByType;
            if (m_mnuSortName.Down || m_mnuSortType.Down)
            {
                // The menu mirrors the comparer's order. A SortOrder of None would leave both the
                // ascending and descending toggles up.
                if (comparer.SortOrder == System.Windows.Forms.SortOrder.Ascending)
                {
                    m_mnuSortAsc.Down = true;
                }
                else if (comparer.SortOrder == System.Windows.Forms.SortOrder.Descending)
                {
                    this.m_mnuSortDsc.Down = true;
                }
            }
        }

        public override EntityType PanelEntityType => EntityType.ProjectType;

        /// <summary>
        /// Returns the shared instance rather than a new one, so every sort uses the same settings.
        /// </summary>
        public override EntityComparer _GetEntityComparer()
        {
            return comparer;
        }

        /// <summary>
        /// Each row gets its own ProjectBindItem, which supplies that row's icon and text.
        /// </summary>
        public override IListViewBindItem _NewBindItem()
        {
            return new ProjectBindItem();
        }

        /// <summary>
        /// generate the relative control role states
        /// </summary>
        protected override PanelMenus _GetPanelMenus(IEntityItem parentEntity,
            EntityRelationType parentRelation, IList<IEntityItem> selectedItems)
        {
            // Starting states come from the selection count and client features alone; the
            // per-project permission checks below then only narrow them. For example, with no
            // selection Paste and Add are on while Edit, Delete and Copy are off. With two items
            // selected Edit and Paste are off while Delete and Cut are on.
            var result = new PanelMenus
            {
                NewEmail = (selectedItems.Count != 0),
                NewAppointment = Global.Global.IsEnabled(ClientFeatureType.Appointments),
                NewNote = Global.Global.IsEnabled(ClientFeatureType.Notes),
                NewOpportunity = true,
                NewBulkEmail = (Global.Global.IsEnabled(ClientFeatureType.BulkEmail) && selectedItems.Count != 0),
                NewLetter = true,
                NewPhoneCall = false,
                NewTask = true,
                NewTaskWorkflow = Global.Global.IsEnabled(ClientFeatureType.TaskWorkflow),
                ShowMap = false,
                ShowWebsite = false,
                ShowSummary = Global.Global.IsEnabled(ClientFeatureType.Infobar) && (selectedItems.Count == 1),
                BulkEmailAnalytics = false,
                EnableDisable = true,
                ShowDisabled = true,
                Add = true,
                Edit = (selectedItems.Count == 1),
                EditStatus = (selectedItems.Count == 1),
                EditPercentComplete = (selectedItems.Count == 1),
                Delete = (selectedItems.Count != 0),
                Cut = (selectedItems.Count != 0),
                Copy = (selectedItems.Count != 0),
                CopyDetails = (selectedItems.Count != 0),
                CopyEmailAddress = (selectedItems.Count != 0),
                Paste = (selectedItems.Count <= 1),
                PrintDetails = (selectedItems.Count > 0),
                AddToProject = false
            };
            // Reads the panel's ParentEntity property, not the parentEntity argument. When
            // projects are listed under a group, Cut stays off.
            if ((ParentEntity != null) && (ParentEntity.EntityType == EntityType.GroupType))
            {
                result.Cut = false;
            }

            // All() on an empty list is true, but these three flags are already false unless
            // exactly one item is selected. In practice this checks that single project: its owner
            // always passes, and anyone else needs the matching Allow flag.
            result.EditStatus = result.EditStatus && selectedItems.All(e => ((IOwnerBase)e).OwnerId == Global.Global.LoginUserId || ((ProjectItem)e).AllowEditStatus);
            result.EditPercentComplete = result.EditPercentComplete && selectedItems.All(e => ((IOwnerBase)e).OwnerId == Global.Global.LoginUserId || ((ProjectItem)e).AllowEditPercentComplete);
            result.Edit = result.Edit && selectedItems.All(e => ((IOwnerBase)e).OwnerId == Global.Global.LoginUserId || ((ProjectItem)e).AllowEditAll);


            // A non-owned project without the AllowEmail bit blocks email for the whole selection,
            // and the loop stops at the first such project. An empty selection leaves this true,
            // so the earlier count-based result decides.
            var newEmailAllow = true;
            foreach (var item in selectedItems)
            {
                var projectItem = (ProjectItem)item;
                if (projectItem.OwnerId != Global.Global.LoginUserId &&
                    (projectItem.AllowItemPanels & ProjectCreate.AllowEmail) == 0)
                {
                    newEmailAllow = false;
                    break;
                }
            }
            // Bulk email and single email share the same permission bit.
            result.NewBulkEmail = result.NewBulkEmail && newEmailAllow;
            result.NewEmail = result.NewEmail && newEmailAllow;

            // Same owner-or-bit scan as for email, using the AllowAppointment bit.
            var newAppointmentAllow = true;
            foreach (var item in selectedItems)
            {
                var projectItem = (ProjectItem)item;
                if (projectItem.OwnerId != Global.Global.LoginUserId &&
                    (projectItem.AllowItemPanels & ProjectCreate.AllowAppointment) == 0)
                {
                    newAppointmentAllow = false;
                    break;
                }
            }
            result.NewAppointment = result.NewAppointment && newAppointmentAllow;

            // Same scan using the AllowNote bit.
            var newNoteAllow = true;
            foreach (var item in selectedItems)
            {
                var projectItem = (ProjectItem)item;
                if (projectItem.OwnerId != Global.Global.LoginUserId &&
                    (projectItem.AllowItemPanels & ProjectCreate.AllowNote) == 0)
                {
                    newNoteAllow = false;
                    break;
                }
            }
            result.NewNote = result.NewNote && newNoteAllow;


            // Same scan using the AllowTask bit. It gates both the task menu and the task workflow
            // menu.
            var newTaskAllow = true;
            foreach (var item in selectedItems)
            {
                var projectItem = (ProjectItem)item;
                if (projectItem.OwnerId != Global.Global.LoginUserId &&
                    (projectItem.AllowItemPanels & ProjectCreate.AllowTask) == 0)
                {
                    newTaskAllow = false;
                    break;
                }
            }
            result.NewTask = result.NewTask && newTaskAllow;
            // Assigned fresh rather than combined with the starting value, but it depends on the
            // same feature flag, so the result is equivalent.
            result.NewTaskWorkflow = newTaskAllow && Global.Global.IsEnabled(ClientFeatureType.TaskWorkflow);

            // Same scan using the AllowOpp bit, for new opportunities.
            var newOpportunityAllow = true;
            foreach (var item in selectedItems)
            {
                var projectItem = (ProjectItem)item;
                if (projectItem.OwnerId != Global.Global.LoginUserId &&
                    (projectItem.AllowItemPanels & ProjectCreate.AllowOpp) == 0)
                {
                    newOpportunityAllow = false;
                    break;
                }
            }
            result.NewOpportunity = result.NewOpportunity && newOpportunityAllow;

            return result;
        }

        /// <summary>
        /// configurate the child panel
        /// </summary>
        protected override IDictionary<EntityType, IList<EntityRelationType>> _GetChildPanelRelations()
        {
            // Maps each child entity type to the relations used to show it under a project.
            // Contacts use ProjectContact, while accounts and opportunities use ProjectRefer.
            IDictionary<EntityType, IList<EntityRelationType>> result =
                new Dictionary<EntityType, IList<EntityRelationType>>();
            result[EntityType.ContType] = new List<EntityRelationType> { EntityRelationType.ProjectContact };
            result[EntityType.AcctType] = new List<EntityRelationType> { EntityRelationType.ProjectRefer };
            result[EntityType.OppType] = new List<EntityRelationType> { EntityRelationType.ProjectRefer };
            return result;
        }

        /// <summary>
        /// default child panel's entity type
        /// </summary>
        public override EntityType ChildPanelDefaultEntityType => EntityType.OppType;

        /// <summary>
        /// Pairs with ChildPanelDefaultEntityType, so the first child panel lists opportunities
        /// through ProjectRefer, an entry in the dictionary above.
        /// </summary>
        public override EntityRelationType ChildPanelDefaultRelationType => EntityRelationType.ProjectRefer;

        /// <summary>
        /// according to the actual authority to acquire the items list
        /// </summary>
        protected override IList<ItemType> _GetPanelContentItems(IEntityItem parentEntity, EntityRelationType parentRelation, IList<IEntityItem> selectedItems)
        {

            // Item panels are offered only for a single selected project. Any other count yields
            // an empty list.
            IList<ItemType> result = new List<ItemType>();
            if (selectedItems.Count != 1) return result;

            var projectItem = (ProjectItem)selectedItems[0];

            // The file panel is always present for a single selection, whoever owns the project.
            result.Add(ItemType.ItemFile);

            // The owner gets every panel whose client feature is on, plus scan, object, and web
            // page unconditionally.
            if (projectItem.OwnerId == Global.Global.LoginUserId)
            {
                if (Global.Global.IsEnabled(ClientFeatureType.Emails))
                {
                    result.Add(ItemType.ItemEmail);
                }

                if (Global.Global.IsEnabled(ClientFeatureType.Tasks))
                {
                    result.Add(ItemType.ItemTask);
                }
                if (Global.Global.IsEnabled(ClientFeatureType.Appointments))
                {
                    result.Add(ItemType.ItemSchedule);
                }
                if (Global.Global.IsEnabled(ClientFeatureType.Notes))
                {
                    result.Add(ItemType.ItemNote);
                }
                result.Add(ItemType.ItemScan);
                result.Add(ItemType.ItemObject);
                result.Add(ItemType.ItemWebPage);
            }
            else
            {
                // Other users need both the feature and a bit for each panel: email uses
                // AllowEmail, task uses AllowSet, schedule uses AllowAppointment, note uses
                // AllowNote, scan uses AllowTask, and object uses AllowOpp. No web page is
                // offered. For example, holding only AllowEmail with emails enabled gives
                // [ItemFile, ItemEmail].
                if (Global.Global.IsEnabled(ClientFeatureType.Emails)
                    && ((projectItem.AllowItemPanels & ProjectCreate.AllowEmail) > 0))
                {
                    result.Add(ItemType.ItemEmail);
                }

                if (Global.Global.IsEnabled(ClientFeatureType.Tasks)
                    && ((projectItem.AllowItemPanels & ProjectCreate.AllowSet) > 0))
                {
                    result.Add(ItemType.ItemTask);
                }
                if (Global.Global.IsEnabled(ClientFeatureType.Appointments)
                    && ((projectItem.AllowItemPanels & ProjectCreate.AllowAppointment) > 0))
                {
                    result.Add(ItemType.ItemSchedule);
                }
                if (Global.Global.IsEnabled(ClientFeatureType.Notes)
                    && ((projectItem.AllowItemPanels & ProjectCreate.AllowNote) > 0))
                {
                    result.Add(ItemType.ItemNote);
                }
                if ((projectItem.AllowItemPanels & ProjectCreate.AllowTask) > 0)
                {
                    result.Add(ItemType.ItemScan);
                }
                if ((projectItem.AllowItemPanels & ProjectCreate.AllowOpp) > 0)
                {
                    result.Add(ItemType.ItemObject);
                }
            }

            return result;
        }

        /// <summary>
        /// generate the drag over effect
        /// </summary>
        protected override DragDropEffects _GetDropEffect(object dropObj,
            IEntityItem destItem)
        {
            // Branches compare exact runtime types, so a subclass of a listed type matches none of
            // them and falls through to None.
            var dropObjType = dropObj.GetType();
            if (dropObjType == typeof(EntityDragItem)
                || dropObjType == typeof(EntityFromProjectDragItem)
                || dropObjType == typeof(ProjectToEntityDragItem))
            {
                var dragItem = (EntityDragItem)dropObj;
                // Entity drags need a target project under the cursor and a child relation
                // configured for the dragged entity's type.
                if (destItem == null) return DragDropEffects.None;
                if ((!ChildPanelRelations.ContainsKey(dragItem.EntityType)) ||
                    (ChildPanelRelations[dragItem.EntityType].Count == 0))
                {
                    return DragDropEffects.None;
                }
                // Link is the default. Move applies only when Shift alone is held and the drag
                // allows moving; Shift together with Ctrl yields Link.
                return (ModifierKeys == Keys.Shift) &&
                       ((dragItem.DragDropAction & DragDropActionType.DragDropMove) > 0)
                    ? DragDropEffects.Move
                    : DragDropEffects.Link;
            }

            if (dropObjType == typeof(OleFileDragItem)
                || dropObjType == typeof(OutlookAttachmentDragItem)
                || dropObjType == typeof(UrlTextDragItem))
            {
                // Files, Outlook attachments, and URL text are copied onto a target project.
                // Nothing is accepted while the panel lists projects through ProjectRefer.
                return (ParentRelation == EntityRelationType.ProjectRefer)
                    ? DragDropEffects.None
                    : destItem != null
                        ? DragDropEffects.Copy
                        : DragDropEffects.None;
            }

            // Dragged emails are refused under ProjectRefer. Otherwise the result combines the
            // Move and Link bits the drag allows.
            if (dropObjType == typeof(DragItem<NewEmailEventArgs>))
            {
                if (ParentRelation == EntityRelationType.ProjectRefer) return DragDropEffects.None;
                var dragItem = dropObj as DragItem<NewEmailEventArgs>;
                var result = DragDropEffects.None;
                if (dragItem != null)
                {
                    // Reads the first list view, so the drag is expected to carry at least one.
                    // Known emails need a target project. Other emails can be dropped on empty
                    // space, for example Move|Link with no target gives Move|Link.
                    if ((dragItem.ListViews[0].IsKnown) && (destItem == null)) return DragDropEffects.None;
                    if ((dragItem.DragDropAction & DragDropActionType.DragDropMove) > 0)
                    {
                        result = result | DragDropEffects.Move;
                    }
                    if ((dragItem.DragDropAction & DragDropActionType.DragDropLink) > 0)
                    {
                        result = result | DragDropEffects.Link;
                    }
                }
                return result;
            }

            // Calendar and scan drags need a target project and a parent relation other than
            // ProjectRefer. The `as` cast returns None instead of throwing for an unexpected
            // object.
            if (dropObjType == typeof(DragItem<NewCalendarEventArgs>)
                || dropObjType == typeof(DragItem<NewScanEventArgs>)
                || dropObjType == typeof(OleFileDragItem))
            {
                var result = DragDropEffects.None;
                if (ParentRelation == EntityRelationType.ProjectRefer) return result;
                if (destItem != null)
                {
                    //Calendar need to fault tolerate
                    var dragItem = dropObj as IDragItem;
                    if (dragItem != null)
                    {
                        if ((dragItem.DragDropAction & DragDropActionType.DragDropMove) > 0)
                        {
                            result = result | DragDropEffects.Move;
                        }
                        if ((dragItem.DragDropAction & DragDropActionType.DragDropLink) > 0)
                        {
                            result = result | DragDropEffects.Link;
                        }
                    }
                }
                return result;
            }

            // Depot documents follow the calendar rules but may also be copied. For example, an
            // action of Link|Copy gives Link|Copy.
            if (dropObjType == typeof(DragItem<DepotItem>))
            {
                var result = DragDropEffects.None;
                if (ParentRelation == EntityRelationType.ProjectRefer) return result;
                if (destItem != null)
                {
                    var dragItem = dropObj as IDragItem;
                    if (dragItem != null)
                    {
                        if ((dragItem.DragDropAction & DragDropActionType.DragDropMove) > 0)
                        {
                            result = result | DragDropEffects.Move;
                        }
                        if ((dragItem.DragDropAction & DragDropActionType.DragDropLink) > 0)
                        {
                            result = result | DragDropEffects.Link;
                        }
                        if ((dragItem.DragDropAction & DragDropActionType.DragDropCopy) > 0)
                        {
                            result = result | DragDropEffects.Copy;
                        }
                    }
                }
                return result;
            }

            // Notes, tasks, and opportunities skip the ProjectRefer check and need only a target
            // project.
            if (dropObjType == typeof(DragItem<NoteListView>)
                || dropObjType == typeof(DragItem<TaskListView>)
                || dropObjType == typeof(DragItem<OpportunityListView>))
            {
                var result = DragDropEffects.None;
                if (destItem != null)
                {
                    var dragItem = (IDragItem)dropObj;

                    if ((dragItem.DragDropAction & DragDropActionType.DragDropMove) > 0)
                    {
                        result = result | DragDropEffects.Move;
                    }
                    if ((dragItem.DragDropAction & DragDropActionType.DragDropLink) > 0)
                    {
                        result = result | DragDropEffects.Link;
                    }
                }
                return result;
            }
            // Any other dragged object type is refused.
            return DragDropEffects.None;
        }

        protected override IList<ProjectItem> _LoadEntities(IEntityItem entityItem,
            EntityRelationType relationType)
        {
            // Loading is left to ProjectDB, which returns the projects linked to the given entity
            // through the given relation.
            return ProjectDB.ProjectsFromEntity(entityItem, relationType);
        }

        public override void DeleteItem(IEntityItem entity)
        {
            // Deletes by id. The panel is passed along with it.
            ProjectDB.Delete(this, entity.Id);
        }

        /// <summary>
        /// Returns true to hide Paste. It can hide Paste only when the source control's drag object
        /// is a file drag, and returns false when there is no control or nothing is selected.
        /// </summary>
        protected override bool _HidePaste(CtrlListView control, ListViewParam param)
        {
            if (control == null) return false;
            if (control.SelectedIndices.Count == 0) return false;
            var dragControlObjType = Facade.GetDragObjectType(control);

            if (dragControlObjType == typeof(OleFileDragItem))
            {
                var result = false;
                // Stops at the first selected entity that is not a project and keeps the result
                // found so far. Each project is reloaded by id to read current ownership and
                // flags.
                foreach (var entity in control.SelectedEntities)
                {
                    if (entity.Entity.EntityType != EntityType.ProjectType)
                    {
                        break;
                    }
                    ProjectItem projectItem =
                        ProjectDB.ProjectFromProjectId(entity.Entity.Id);
                    // A project the user doesn't own that lacks the AllowSet bit hides Paste. For
                    // example, selecting one owned project and one such project returns true.
                    if (projectItem.OwnerId != Global.Global.LoginUserId &&
                        (projectItem.AllowItemPanels & ProjectCreate.AllowSet) == 0)
                    {
                        result = true;
                        break;
                    }
                }
                return result;
            }
            return false;
        }

        /// <summary>
        /// enable or disable
        /// </summary>
        public override void EnableDisable(EntityType entityType, IList<Guid> ids, bool ifDisable)
        {
            // Enabling and disabling go straight to ProjectDB. The entityType argument is not
            // used.
            ProjectDB.EnableDisable(this, ids, ifDisable);
        }

        #endregion definition
    }

    /// <summary>
    /// Orders ProjectBindItem rows either by type name and then project name, or by project name
    /// alone, ascending or descending. All comparisons ignore case.
    /// </summary>
    public class ProjectComparer : EntityComparer
    {
        public ProjectComparer()
        {
            // The stored A-to-Z flag for projects picks the starting direction: true gives
            // Ascending and false gives Descending.
            SortOrder = DisplaySort.IfArrangeAtoZ[EntityType.ProjectType] ? SortOrder.Ascending : SortOrder.Descending;
            ShowTypeOptions = true;
            ShowType = DisplaySort.ShowType;
            SortByType = DisplaySort.SortByType;
        }

        public override int Compare(IListViewBindItem x, IListViewBindItem y)
        {
            // Nulls sort before non-null items. An item that is not exactly a ProjectBindItem
            // returns -1, whichever side it is on.
            if ((x == null) && (y == null)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;
            if (x.GetType() != typeof(ProjectBindItem)) return -1;
            if (y.GetType() != typeof(ProjectBindItem)) return -1;

            ProjectBindItem itemX = (ProjectBindItem)x;
            ProjectBindItem itemY = (ProjectBindItem)y;

            switch (SortOrder)
            {
                case SortOrder.Ascending:
                    {
                        // Reads the global DisplaySort.SortByType rather than this comparer's
                        // SortByType. A change to the property therefore affects sorting only
                        // after SaveConfig copies it across.
                        if (DisplaySort.SortByType)
                        {
                            // Type names are matched with ==, which is exact and case-sensitive.
                            // Rows of the same type fall back to project name.
                            if (itemX.EntityItem.TypeName == itemY.EntityItem.TypeName)
                            {
                                return string.Compare(itemX.EntityItem.ProjectName,
                                    itemY.EntityItem.ProjectName, StringComparison.InvariantCultureIgnoreCase);
                            }
                            // An empty or null type on x puts x first. For example, "" against
                            // "Internal" returns -1, so projects without a type lead.
                            if (string.IsNullOrEmpty(itemX.EntityItem.TypeName))
                            {
                                return -1;
                            }
                            return string.Compare(itemX.EntityItem.TypeName,
                                itemY.EntityItem.TypeName, StringComparison.InvariantCultureIgnoreCase);
                        }
                        else
                        {
                            return string.Compare(itemX.EntityItem.ProjectName,
                                itemY.EntityItem.ProjectName, StringComparison.InvariantCultureIgnoreCase);
                        }
                    }
                // Descending swaps x and y in every comparison of the ascending branch. Here an
                // empty type on y returns -1, so untyped projects come last.
                case SortOrder.Descending:
                    {
                        if (DisplaySort.SortByType)
                        {
                            if (itemY.EntityItem.TypeName == itemX.EntityItem.TypeName)
                            {
                                return string.Compare(itemY.EntityItem.ProjectName,
                                    itemX.EntityItem.ProjectName, StringComparison.InvariantCultureIgnoreCase);
                            }
                            if (string.IsNullOrEmpty(itemY.EntityItem.TypeName))
                            {
                                return -1;
                            }
                            return string.Compare(itemY.EntityItem.TypeName,
                                itemX.EntityItem.TypeName, StringComparison.InvariantCultureIgnoreCase);
                        }
                        else
                        {
                            return string.Compare(itemY.EntityItem.ProjectName,
                                itemX.EntityItem.ProjectName, StringComparison.InvariantCultureIgnoreCase);
                        }
                    }
                // SortOrder.None treats every pair as equal, leaving the order to the list itself.
                default:
                    return 0;
            }


        }

        /// <summary>
        /// Copies the comparer's settings into DisplaySort and then persists them. This is how a
        /// changed SortByType reaches Compare.
        /// </summary>
        public override void SaveConfig()
        {
            DisplaySort.IfArrangeAtoZ[EntityType.ProjectType] = (SortOrder == SortOrder.Ascending);
            DisplaySort.SortByType = SortByType;
            DisplaySort.ShowType = ShowType;
            DisplaySort.InstanceOf().SaveConfig();
        }
    }

    public class ProjectBindItem : EntityBindItem<ProjectItem>
    {
        /// <summary>
        /// The icon depends on the project's icon index and on whether the current user owns the
        /// project.
        /// </summary>
        public override int ImageIndex =>
            ControlIconList.GetProjectTypeIconIndex(EntityItem.IconIndex, EntityItem.OwnerId == Global.Global.LoginUserId);

        /// <summary>
        /// When types are shown and the project has one, the text reads "Type (Name)". For example,
        /// TypeName "Internal" and ProjectName "Alpha" give "Internal (Alpha)"; otherwise the text
        /// is just the name.
        /// </summary>
        public override string Text => DisplaySort.ShowType && !string.IsNullOrEmpty(EntityItem.TypeName)
            ? $"{EntityItem.TypeName} ({EntityItem.ProjectName})"
            : EntityItem.ProjectName;
    }
}
