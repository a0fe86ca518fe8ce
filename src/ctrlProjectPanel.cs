/*
 * Shows the projects related to a parent entity and decides, for the current selection, which menu
 * commands, content item types and drop operations the panel offers. Projects are loaded through
 * ProjectDB from the parent entity and relation, and deleted through it by id. Menu and content
 * choices combine client feature flags with per-project rights: a project authored by the login
 * user passes every tab check, while any other project needs ShareProjectParticipants plus the
 * matching PermittedTabs entry. Entity drags can link onto a project or onto empty space, whereas
 * content drags (email, fax, files, recordings and so on) link only onto a project and are refused
 * whenever the panel sits under a project relation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.DragDrop;
using PELDEBEX.Client.Entity.Properties;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Email.Action.EventArgs;
using PELDEBEX.Client.Framework.Entity.EntityPanel.Types;
using PELDEBEX.Client.Framework.Main.BusinessPanel.DragItems;
using PELDEBEX.Client.Framework.Phone.Action.EventArgs;
using PELDEBEX.Client.Global;
using PELDEBEX.Server.Config.Registry;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.License;
using PELDEBEX.ServerCluster.Task;

namespace PELDEBEX.Client.Entity
{
    /// <summary>
    /// Fills the hooks of the generic entity list panel for ProjectItem rows: what to load, how to
    /// sort and bind rows, and which child panels, menus and drops apply.
    /// </summary>
    public class ctrlProjectPanel : ctrlEntityListViewPanel<ProjectItem>
    {
        public override EntityType PanelEntityType
        {
            get { return EntityType.PROJECT; }
        }
        /// <summary>
        /// Hands out the same ProjectComparer instance on every call instead of creating one per
        /// sort.
        /// </summary>
        public override EntityComparer _GetEntityComparer()
        {
            return m_comparer;
        }

        /// <summary>
        /// Each call creates a fresh bind item, so rows never share binding state.
        /// </summary>
        public override IListViewBindItem _NewBindItem()
        {
            return new ProjectBindItem();
        }

        /// <summary>
        /// Works in two phases: first a base availability from selection count, feature flags and
        /// permissions, then one loop per right that can only switch a command off by AND-ing. With
        /// an empty selection every loop is skipped, so the tab checks leave the base values as
        /// they are; Add and Paste stay on and the selection-bound commands stay off.
        /// </summary>
        protected override PanelMenus _GetPanelMenus(IEntityItem parentEntity, EntityRelationType parentRelation, IEntityItem[] selectedItems)
        {
            PanelMenus menus = new PanelMenus();
            #region New
            // New email needs at least one project to address; the tab loop further down may still
            // turn it off.
            menus.NewEmail = (selectedItems.Length > 0);
            menus.NewAppointment = Global.Global.IsEnabled(ClientFeatureType.Calendar);
            menus.NewNote = Global.Global.IsEnabled(ClientFeatureType.Note);
            // Opportunity, letter and task have no feature flag here and start enabled; fax,
            // Skype, phone, map and website are never offered for projects.
            menus.NewOpportunity = true;
            menus.NewRecording = Global.Global.IsEnabled(ClientFeatureType.CallLog) || Global.Global.IsEnabled(ClientFeatureType.UniRM);
            menus.NewFax = false;
            menus.NewBulkEmail = Global.Global.IsEnabled(ClientFeatureType.BulkEmail) && (selectedItems.Length > 0);
            menus.NewLetter = true;
            menus.NewSkypeCall = false;
            menus.NewSkypeIM = false;
            menus.NewPhoneCall = false;
            menus.NewTask = true;
            menus.ShowMap = false;
            menus.ShowWebsite = false;
            // The summary applies to exactly one project, so a multiple selection hides it even
            // when the information centre is enabled.
            menus.ShowSummary = Global.Global.IsEnabled(ClientFeatureType.InformationCenter) && (selectedItems.Length == 1);
            menus.BulkEmailAnalytics = false;
            menus.EnableDisable = false;
            #endregion

            menus.Add = true;
            menus.Edit = (selectedItems.Length > 0);
            menus.EditStatus = (selectedItems.Length == 1);
            menus.EditPercentComplete = (selectedItems.Length == 1);
            // Delete needs a selection and either the delete-entity permission or an administrator
            // login; under a project relation it is narrowed again by editPermission below.
            menus.Delete = ((selectedItems.Length > 0) && (Config.Administration.Permissions[Permission.AllowDeleteEntity].IsAllowed || Global.Global.IsAdministrator));
            menus.Cut = (selectedItems.Length > 0);
            menus.Copy = (selectedItems.Length > 0);
            menus.CopyDetails = (selectedItems.Length > 0);
            menus.CopyEmailAddress = (selectedItems.Length > 0);
            // Paste works with nothing selected (into the list itself) or onto one project; two or
            // more selected projects give no paste target.
            menus.Paste = (selectedItems.Length <= 1);
            menus.PrintDetails = (selectedItems.Length > 0);
            menus.ShareToProject = false;

            // Under a group parent Cut is always off, whatever the selection and permissions.
            if ((ParentEntity != null) && (ParentEntity.EntityType == EntityType.GROUP))
                menus.Cut = false;

            // evaluate the whole project participants
            bool editPermission = true;
            // A single selected project without AllowManageParticipants clears editPermission for
            // the whole selection. It always gates Edit, but gates Delete and Cut only when the
            // parent relation is PROJECT_RELATION.
            foreach (ProjectItem project in selectedItems)
                if (!project.AllowManageParticipants)
                {
                    editPermission = false;
                    break;
                }
            menus.Edit = menus.Edit && editPermission;

            if (EntityRelationType.PROJECT_RELATION == parentRelation)
            {
                menus.Delete = menus.Delete && editPermission;
                menus.Cut = menus.Cut && editPermission;
            }

            // Each of these loops follows the same rule: projects authored by the login user pass,
            // any other project passes only when it shares participants and its PermittedTabs
            // allows the tab. The first failing project stops the loop. Example: one own project
            // plus one shared project without the EMAIL tab makes tabAllowed false, so both
            // NewEmail and NewBulkEmail turn off.
            bool tabAllowed = true;
            foreach (ProjectItem project in selectedItems)
            {
                if (project.AuthorId != Global.Global.LoginUserId)
                    if (!(project.ShareProjectParticipants && project.PermittedTabs.IsAllowed(TabsEnum.EMAIL)))
                    {
                        tabAllowed = false;
                        break;
                    }
            }
            menus.NewBulkEmail = menus.NewBulkEmail && tabAllowed;
            menus.NewEmail = menus.NewEmail && tabAllowed;

            // tabAllowed must be reset before each loop; without it a failure for one tab would
            // carry over and disable the commands of every later tab.
            tabAllowed = true;
            foreach (ProjectItem project in selectedItems)
            {
                if (project.AuthorId != Global.Global.LoginUserId)
                    if (!(project.ShareProjectParticipants && project.PermittedTabs.IsAllowed(TabsEnum.APPOINTMENTS)))
                    {
                        tabAllowed = false;
                        break;
                    }
            }
            menus.NewAppointment = menus.NewAppointment && tabAllowed;

            tabAllowed = true;
            foreach (ProjectItem project in selectedItems)
            {
                if (project.AuthorId != Global.Global.LoginUserId)
                    if (!(project.ShareProjectParticipants && project.PermittedTabs.IsAllowed(TabsEnum.NOTES)))
                    {
                        tabAllowed = false;
                        break;
                    }
            }
            menus.NewNote = menus.NewNote && tabAllowed;

            tabAllowed = true;
            foreach (ProjectItem project in selectedItems)
            {
                if (project.AuthorId != Global.Global.LoginUserId)
                    if (!(project.ShareProjectParticipants && project.PermittedTabs.IsAllowed(TabsEnum.RECORDINGS)))
                    {
                        tabAllowed = false;
                        break;
                    }
            }
            menus.NewRecording = menus.NewRecording && tabAllowed;

            tabAllowed = true;
            foreach (ProjectItem project in selectedItems)
            {
                // EditStatus is already limited to one project, so with a larger selection this
                // loop cannot turn it back on; it only matters for a single project that someone
                // else authored.
                if (project.AuthorId != Global.Global.LoginUserId)
                    if (!(project.ShareProjectParticipants && project.PermittedTabs.IsAllowed(TabsEnum.EDIT_STATUS)))
                    {
                        tabAllowed = false;
                        break;
                    }
            }
            menus.EditStatus = menus.EditStatus && tabAllowed;

            tabAllowed = true;
            foreach (ProjectItem project in selectedItems)
            {
                if (project.AuthorId != Global.Global.LoginUserId)
                    if (!(project.ShareProjectParticipants && project.PermittedTabs.IsAllowed(TabsEnum.EDIT_PERCENT_COMPLETED)))
                    {
                        tabAllowed = false;
                        break;
                    }
            }
            menus.EditPercentComplete = menus.EditPercentComplete && tabAllowed;

            tabAllowed = true;
            foreach (ProjectItem project in selectedItems)
            {
                if (project.AuthorId != Global.Global.LoginUserId)
                    if (!(project.ShareProjectParticipants && project.PermittedTabs.IsAllowed(TabsEnum.TASK)))
                    {
                        tabAllowed = false;
                        break;
                    }
            }
            menus.NewTask = menus.NewTask && tabAllowed;

            tabAllowed = true;
            foreach (ProjectItem project in selectedItems)
            {
                if (project.AuthorId != Global.Global.LoginUserId)
                    if (!(project.ShareProjectParticipants && project.PermittedTabs.IsAllowed(TabsEnum.OPPORTUNITY)))
                    {
                        tabAllowed = false;
                        break;
                    }
            }
            menus.NewOpportunity = menus.NewOpportunity && tabAllowed;

            return menus;
        }

        /// <summary>
        /// Contacts and accounts appear as children through PROJECT_RELATION; the UNKNOWN key uses
        /// ENTITY_RELATION. _GetDropEffect checks ChildPanelRelations to decide which entity types
        /// may be dropped onto a project.
        /// </summary>
        protected override IDictionary<EntityType, IList<EntityRelationType>> _GetChildPanelRelations()
        {
            IDictionary<EntityType, IList<EntityRelationType>> relations = new Dictionary<EntityType, IList<EntityRelationType>>();
            relations[EntityType.UNKNOWN] = new List<EntityRelationType>(new EntityRelationType[] { EntityRelationType.ENTITY_RELATION });
            relations[EntityType.CONTACT] = new List<EntityRelationType>(new EntityRelationType[] { EntityRelationType.PROJECT_RELATION });
            relations[EntityType.ACCOUNT] = new List<EntityRelationType>(new EntityRelationType[] { EntityRelationType.PROJECT_RELATION });
            return relations;
        }

        /// <summary>
        /// Without another choice, the child panel shows the contacts of the selected project.
        /// </summary>
        public override EntityType ChildPanelDefaultEntityType
        {
            get
            {
                return EntityType.CONTACT;
            }
        }

        public override EntityRelationType ChildPanelDefaultRelationType
        {
            get
            {
                return EntityRelationType.PROJECT_RELATION;
            }
        }

        /// <summary>
        /// Returns an empty list unless exactly one project is selected, so a multiple selection
        /// shows no content tabs. For one project, the PROJECT item always comes first; the author
        /// then gets every feature-enabled type, and anyone else gets only the types whose tab is
        /// permitted on a shared project.
        /// </summary>
        protected override IList<ItemType> _GetPanelContentItems(IEntityItem parentEntity, EntityRelationType parentRelation, IEntityItem[] selectedItems)
        {
            IList<ItemType> panelContent = new List<ItemType>();
            if (selectedItems.Length != 1) return panelContent;
            ProjectItem project = selectedItems[0] as ProjectItem;
            panelContent.Add(ItemType.PROJECT);

            // Authors skip the tab checks entirely, so a project owner sees every type whose
            // feature flag is on.
            if (project.AuthorId == Global.Global.LoginUserId)
            {
                if (Global.Global.IsEnabled(ClientFeatureType.BulkEmailCampaign))
                    panelContent.Add(ItemType.BULK_EMAIL_CAMPAIGN);
                if (Global.Global.IsEnabled(ClientFeatureType.Email))
                    panelContent.Add(ItemType.EMAIL);
                if (Global.Global.IsEnabled(ClientFeatureType.CallLog)
                    || Global.Global.IsEnabled(ClientFeatureType.UniRM))
                    panelContent.Add(ItemType.RECORDING);
                if (Global.Global.IsEnabled(ClientFeatureType.Calendar))
                    panelContent.Add(ItemType.APPOINTMENT);
                if (Global.Global.IsEnabled(ClientFeatureType.Note))
                    panelContent.Add(ItemType.NOTE);
                // Task, opportunity and letter have no feature flag and are always listed for the
                // author.
                panelContent.Add(ItemType.TASK);
                panelContent.Add(ItemType.OPPORTUNITY);
                panelContent.Add(ItemType.LETTER);
            }
            else
            {
                // The bulk email campaign has no tab of its own and depends on the EMAIL tab, the
                // same as plain email.
                if (Global.Global.IsEnabled(ClientFeatureType.BulkEmailCampaign)
                    && project.ShareProjectParticipants
                    && project.PermittedTabs.IsAllowed(TabsEnum.EMAIL))
                    panelContent.Add(ItemType.BULK_EMAIL_CAMPAIGN);
                if (Global.Global.IsEnabled(ClientFeatureType.Email)
                    && project.ShareProjectParticipants
                    && project.PermittedTabs.IsAllowed(TabsEnum.EMAIL))
                    panelContent.Add(ItemType.EMAIL);
                // Recordings appear when either the call log or the UniRM feature is enabled,
                // combined with the RECORDINGS tab.
                if ((Global.Global.IsEnabled(ClientFeatureType.CallLog)
                    || Global.Global.IsEnabled(ClientFeatureType.UniRM))
                    && project.ShareProjectParticipants
                    && project.PermittedTabs.IsAllowed(TabsEnum.RECORDINGS))
                    panelContent.Add(ItemType.RECORDING);
                if (Global.Global.IsEnabled(ClientFeatureType.Calendar)
                    && project.ShareProjectParticipants
                    && project.PermittedTabs.IsAllowed(TabsEnum.APPOINTMENTS))
                    panelContent.Add(ItemType.APPOINTMENT);
                if (Global.Global.IsEnabled(ClientFeatureType.Note)
                    && project.ShareProjectParticipants
                    && project.PermittedTabs.IsAllowed(TabsEnum.NOTES))
                    panelContent.Add(ItemType.NOTE);
                if (project.ShareProjectParticipants
                    && project.PermittedTabs.IsAllowed(TabsEnum.TASK))
                    panelContent.Add(ItemType.TASK);
                if (project.ShareProjectParticipants
                    && project.PermittedTabs.IsAllowed(TabsEnum.OPPORTUNITY))
                    panelContent.Add(ItemType.OPPORTUNITY);
                if (project.ShareProjectParticipants
                    && project.PermittedTabs.IsAllowed(TabsEnum.LETTER))
                    panelContent.Add(ItemType.LETTER);
            }
            return panelContent;
        }

        /// <summary>
        /// Chooses the drop result from the exact runtime type of the dragged object; the
        /// comparison uses ==, so a derived type matches no branch and ends in None. The only
        /// results are Link or None.
        /// </summary>
        protected override DragDropEffects _GetDropEffect(object dropObj, IEntityItem destItem)
        {
            Type type = dropObj.GetType();
            if ((type == typeof(EntityDragItem))
                || (type == typeof(EntityFromProjectDragItem))
                || (type == typeof(ProjectToEntityDragItem)))
            {
                EntityDragItem item = (EntityDragItem)dropObj;
                // Dropping onto empty space accepts only projects. Dropping onto a project accepts
                // a type only if ChildPanelRelations has at least one relation for it. Example: a
                // contact dragged onto a project finds CONTACT with one relation and gets Link; an
                // entity type missing from that map gets None.
                if (destItem == null)
                {
                    if (item.EntityType != PanelEntityType)
                        return DragDropEffects.None;
                }
                else
                {
                    if (!ChildPanelRelations.ContainsKey(item.EntityType)
                        || (ChildPanelRelations[item.EntityType].Count <= 0))
                        return DragDropEffects.None;
                }
                return DragDropEffects.Link;
            }
            else if ((type == typeof(NewEmailEventArgs[]))
                || (type == typeof(Framework.Email.Action.DragItems.EmailDragItem)))
            {
                // When this panel lists the projects of a project relation, content drops are
                // refused; each content branch below starts with the same check.
                if (ParentRelation == EntityRelationType.PROJECT_RELATION)
                    return DragDropEffects.None;

                NewEmailEventArgs[] values = dropObj as NewEmailEventArgs[];
                // Only the first dropped email is checked. Dropping a known email on empty space
                // is refused, so a known item is linked only onto a project. Dropping an unknown
                // one on empty space gives Link. A single EmailDragItem carries no argument array
                // and, like the other content types, needs a target project.
                if (((values == null) || values[0].IsKnown) && (destItem == null))
                    return DragDropEffects.None;

                return DragDropEffects.Link;
            }
            else if ((type == typeof(Framework.Fax.Action.EventArgs.NewFaxEventArgs[]))
                || (type == typeof(Framework.Fax.Action.DragItems.FaxDragItem)))
            {
                // Faxes, files, depot documents, recordings, calendar items, notes, scans, tasks
                // and opportunities share one rule: they link only onto a target project and never
                // onto empty space.
                if (ParentRelation == EntityRelationType.PROJECT_RELATION)
                    return DragDropEffects.None;

                if (destItem != null)
                    return DragDropEffects.Link;

                return DragDropEffects.None;
            }
            else if ((type == typeof(Framework.Windows.DragItems.OleFileDragItem))
                || (type == typeof(Framework.Documents.DocumentDepot.EventArgs.DepotItem[]))
                || (type == typeof(Framework.Documents.DocumentDepot.DragItems.DepotDocumentDragItem)))
            {
                if (ParentRelation == EntityRelationType.PROJECT_RELATION)
                    return DragDropEffects.None;

                if (destItem != null)
                    return DragDropEffects.Link;

                return DragDropEffects.None;
            }
            else if ((type == typeof(Framework.Recording.Action.EventArgs.NewRecordingEventArgs[]))
                || (type == typeof(Framework.Recording.Action.DragItems.RecordingDragItem)))
            {
                if (ParentRelation == EntityRelationType.PROJECT_RELATION)
                    return DragDropEffects.None;

                if (destItem != null)
                    return DragDropEffects.Link;

                return DragDropEffects.None;
            }
            else if ((type == typeof(NewPhoneEventArgs[]))
                || (type == typeof(Framework.Phone.Action.DragItems.PhoneDragItem)))
            {
                if (ParentRelation == EntityRelationType.PROJECT_RELATION)
                    return DragDropEffects.None;

                // Phone drops follow the same rule as email. A known first entry, or a single
                // PhoneDragItem, needs a target project.
                NewPhoneEventArgs[] values = dropObj as NewPhoneEventArgs[];
                if (((values == null) || values[0].IsKnown) && (destItem == null))
                    return DragDropEffects.None;

                return DragDropEffects.Link;
            }
            else if ((type == typeof(Framework.Calendar.Action.EventArgs.NewCalendarEventArgs[]))
                || (type == typeof(Framework.Calendar.Action.DragItems.CalendarDragItem)))
            {
                if (ParentRelation == EntityRelationType.PROJECT_RELATION)
                    return DragDropEffects.None;

                if (destItem != null)
                    return DragDropEffects.Link;

                return DragDropEffects.None;
            }
            else if ((type == typeof(Framework.Note.Action.EventArgs.NewNoteEventArgs[]))
                || (type == typeof(Framework.Note.Action.DragItems.NoteDragItem)))
            {
                if (ParentRelation == EntityRelationType.PROJECT_RELATION)
                    return DragDropEffects.None;

                if (destItem != null)
                    return DragDropEffects.Link;

                return DragDropEffects.None;
            }
            else if ((type == typeof(Framework.Scan.LogPanel.EventArgs.NewScanEventArgs[])))
            {
                if (ParentRelation == EntityRelationType.PROJECT_RELATION)
                    return DragDropEffects.None;

                if (destItem != null)
                    return DragDropEffects.Link;

                return DragDropEffects.None;
            }
            else if ((type == typeof(Framework.Generic.NewEventArgs<PELDEBEX.ServerCluster.Task.Task>[]))
                || (type == typeof(Framework.Tasks.TaskDragItem)))
            {
                if (ParentRelation == EntityRelationType.PROJECT_RELATION)
                    return DragDropEffects.None;

                if (destItem != null)
                    return DragDropEffects.Link;

                return DragDropEffects.None;
            }
            else if ((type == typeof(Framework.Generic.NewEventArgs<PELDEBEX.ServerCluster.Opportunity.Opportunity>[]))
                || (type == typeof(Framework.Opportunity.Action.EventArgs.OpportunityDragItem)))
            {
                if (ParentRelation == EntityRelationType.PROJECT_RELATION)
                    return DragDropEffects.None;

                if (destItem != null)
                    return DragDropEffects.Link;

                return DragDropEffects.None;
            }
            else return DragDropEffects.None;
        }

        /// <summary>
        /// The parent entity and relation decide which projects are loaded; ProjectDB performs the
        /// query.
        /// </summary>
        protected override IList<ProjectItem> _LoadEntities(IEntityItem entityItem, EntityRelationType relationType)
        {
            return ProjectDB.ProjectsFromEntity(entityItem, relationType);
        }

        public ctrlProjectPanel(IMultiPanel parent)
            : base(parent)
        {
        }

        /// <summary>
        /// Deletes by id through ProjectDB; this panel is passed along with the id.
        /// </summary>
        public override void DeleteItem(IEntityItem entity)
        {
            ProjectDB.Delete(this, entity.Id);
        }

        /// <summary>
        /// Returning true hides the paste command. Only OLE file pastes are checked; a null
        /// control, an empty selection or any other paste type keeps paste visible. Paste is hidden
        /// when a selected project is neither authored by the login user nor grants the DOCUMENT
        /// tab; unlike the menu checks, ShareProjectParticipants is not consulted here.
        /// </summary>
        protected override bool _HidePaste(ctrlListView pasteControl, Framework.DragDrop.ListViewParam param)
        {
            if (pasteControl == null)
                return false;

            if (pasteControl.SelectedItems.Count == 0)
                return false;

            if (Facade.getPasteType(pasteControl, param) == typeof(Framework.Windows.DragItems.OleFileDragItem))
            {
                bool hide = false;
                foreach (EntityListViewItem item in pasteControl.SelectedItems)
                {
                    // The loop stops at the first selected row that is not a project and keeps
                    // hide as it is, so rows after that one are not checked.
                    if (item.Entity.EntityType != EntityType.PROJECT)
                        break;

                    // The project is fetched again from ProjectDB by id, and its author and tabs
                    // come from that result rather than from the row entity.
                    ProjectItem project = ProjectDB.ProjectFromProjectId(item.Entity.Id);
                    if (!((project.AuthorId == Global.Global.LoginUserId)
                        || project.PermittedTabs.IsAllowed(TabsEnum.DOCUMENT)))
                    {
                        hide = true;
                        break;
                    }
                }
                return hide;
            }
            else
                return false;
        }

        /// <summary>
        /// Each panel instance creates its comparer once, and _GetEntityComparer returns it for
        /// every sort.
        /// </summary>
        private readonly EntityComparer m_comparer = new ProjectComparer();
    }
}
