/*
 * Drives the project panel that MainForm builds through its own controls: pressing tool strip
 * buttons, selecting rows, opening the context menu and raising DragOver by reflection, then
 * checking row texts, colours, enabled commands, content tabs and drop effects. ProjectDB,
 * DisplaySort and Global.LoginUserId are static and outlive each test, so the constructor reloads
 * the store and resets the sort before it builds a new form. Expected texts and commands rest on
 * the projects in the store file.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using PELDEBEX.Client;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.DragDrop;
using PELDEBEX.Client.Entity;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Documents.DocumentDepot.EventArgs;
using PELDEBEX.Client.Framework.Email.Action.EventArgs;
using PELDEBEX.Client.Framework.Main.BusinessPanel.DragItems;
using PELDEBEX.Client.Framework.Windows.ListView;
using Xunit;

namespace PELDEBEX.Client.Tests
{
    /// <summary>
    /// The project panel as MainForm creates it, over the store stubs/projects.xml.
    /// </summary>
    public class ProjectPanelTests : IDisposable
    {
        /// <summary>
        /// Written to Global.LoginUserId before MainForm is built, so the panel sees this user as
        /// signed in.
        /// </summary>
        private static readonly Guid LoginUserId = new Guid("6f1c2a40-0000-4000-8000-000000000001");

        private readonly MainForm m_form;
        private readonly CtrlProjectPanel m_panel;
        private readonly CtrlListView m_listView;

        public ProjectPanelTests()
        {
            // Each test starts with no saved sort, in a folder of its own, not the user's.
            var configHome = Path.Combine(Path.GetTempPath(), "ProjectPanelTests");
            // The variable is set before _ResetSort first touches DisplaySort, whose static
            // initializer fixes m_path once; on .NET under Unix, ApplicationData resolves under
            // XDG_CONFIG_HOME.
            if (Directory.Exists(configHome)) Directory.Delete(configHome, true);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            // The static settings keep values from an earlier test in the same process, so they
            // are put back to the defaults.
            _ResetSort();
            Global.Global.LoginUserId = LoginUserId;
            // Loading replaces the in-memory list, undoing deletes and disables made by earlier
            // tests; the path climbs from the test output folder.
            ProjectDB.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/projects.xml"));
            m_form = new MainForm();
            // Showing creates the window handles, so rows get bounds and the context menu can
            // open.
            m_form.Show();
            m_panel = m_form.Controls.OfType<CtrlProjectPanel>().Single();
            m_listView = m_panel.Controls.OfType<CtrlListView>().Single();
        }

        private static void _ResetSort()
        {
            DisplaySort.SortByType = false;
            DisplaySort.ShowType = false;
            DisplaySort.IfArrangeAtoZ[EntityType.ProjectType] = true;
        }

        public void Dispose()
        {
            m_form.Dispose();
        }

        /// <summary>
        /// Static and given a form, so the restart test can read a second form.
        /// </summary>
        private static string[] _Texts(MainForm form)
        {
            return form.Controls.OfType<CtrlProjectPanel>().Single().Controls.OfType<CtrlListView>().Single()
                .Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        private string[] _Texts()
        {
            return _Texts(m_form);
        }

        private static ToolStripButton _Button(MainForm form, string text)
        {
            return form.Controls.OfType<CtrlProjectPanel>().Single().Controls.OfType<ToolStrip>().Single()
                .Items.OfType<ToolStripButton>().Single(b => b.Text == text);
        }

        private void _Press(string text)
        {
            // PerformClick raises Click, which runs _Sort just as a user's click does.
            _Button(m_form, text).PerformClick();
        }

        private ListViewItem _Item(string text)
        {
            return m_listView.Items.Cast<ListViewItem>().Single(i => i.Text == text);
        }

        private void _Select(params string[] texts)
        {
            foreach (ListViewItem item in m_listView.Items)
            {
                // Every row is set, so rows not named are deselected; each change raises
                // SelectedIndexChanged, and the tabs follow the final state. No texts clears the
                // selection.
                item.Selected = texts.Contains(item.Text);
            }
        }

        /// <summary>
        /// Open the list's context menu and close it again, as a right click does.
        /// </summary>
        private ToolStripItemCollection _OpenMenu()
        {
            var menu = m_listView.ContextMenuStrip;
            // Show raises Opening, which sets each item's Enabled and Paste's Visible; the states
            // remain after Close. Tests read Available, which gives the item's own visibility even
            // while the menu is closed.
            menu.Show(m_listView, Point.Empty);
            menu.Close();
            return menu.Items;
        }

        private HashSet<string> _EnabledCommands()
        {
            return new HashSet<string>(_OpenMenu().Cast<ToolStripItem>().Where(i => i.Enabled).Select(i => i.Name));
        }

        private string[] _Tabs()
        {
            return m_form.Controls.OfType<TabControl>().Single().TabPages.Cast<TabPage>().Select(p => p.Text).ToArray();
        }

        /// <summary>
        /// Raise the list's DragOver with the data over the project of that text, or over empty
        /// space for null.
        /// </summary>
        private DragDropEffects _DragOver(DataObject data, string text)
        {
            // With no text, a point two pixels inside the list's bottom-right corner, taken as
            // empty space; else a point just inside the row.
            var point = (text == null)
                ? new Point(m_listView.ClientSize.Width - 2, m_listView.ClientSize.Height - 2)
                : _Item(text).Bounds.Location + new Size(4, 4);
            // DragEventArgs holds screen coordinates, which the panel turns back into client ones.
            point = m_listView.PointToScreen(point);
            // All effects allowed and the effect starting at None, so the returned value is only
            // what the panel's handler set.
            var e = new DragEventArgs(data, 0, point.X, point.Y, DragDropEffects.All, DragDropEffects.None);
            // OnDragOver is protected, so reflection calls it to raise DragOver without a real
            // drag.
            typeof(Control).GetMethod("OnDragOver", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(m_listView, new object[] { e });
            return e.Effect;
        }

        /// <summary>
        /// A parent entity of another panel.
        /// </summary>
        private class ParentItem : IEntityItem
        {
            public Guid Id { get; set; }
            public EntityType EntityType { get; set; }
            public bool Disabled => false;
        }

        [Fact]
        public void MainFormListsTheStoreInTheComparersOrder()
        {
            // The expected order is built from the store through ProjectComparer, so it does not
            // rest on the store's own order.
            var expected = ProjectDB.ProjectsFromEntity(null, EntityRelationType.None)
                .Select(p => new ProjectBindItem { EntityItem = p })
                .OrderBy(b => b, new ProjectComparer()).Select(b => b.Text);

            Assert.Equal(expected, _Texts());
            Assert.Equal(6, m_listView.Items.Count);
            Assert.Equal(SystemColors.GrayText, _Item("Office Move").ForeColor);
        }
    
        [Fact]
        public void SortButtonsSortByNameOrTypeInBothDirections()
        {
            // Type groups the rows by type; Z-A then reverses that whole order and releases A-Z.
            _Press("Type");
            Assert.Equal(new[] { "Annual Report", "Training", "Office Move", "Website", "Beta Program", "Customer Survey" }, _Texts());
            _Press("Z-A");
            Assert.Equal(new[] { "Customer Survey", "Beta Program", "Website", "Office Move", "Training", "Annual Report" }, _Texts());
            Assert.False(_Button(m_form, "A-Z").Checked);
            // Name drops the grouping but keeps Z-A, giving reverse name order and releasing Type.
            _Press("Name");
            Assert.Equal(new[] { "Website", "Training", "Office Move", "Customer Survey", "Beta Program", "Annual Report" }, _Texts());
            Assert.False(_Button(m_form, "Type").Checked);
            // A-Z returns to the starting order, with Name and A-Z pressed.
            _Press("A-Z");
            Assert.Equal(new[] { "Annual Report", "Beta Program", "Customer Survey", "Office Move", "Training", "Website" }, _Texts());
            Assert.True(_Button(m_form, "Name").Checked && _Button(m_form, "A-Z").Checked);
        }

        [Fact]
        public void ShowTypePrefixesTheTypeOfTypedProjects()
        {
            // Typed projects show as "Type (Name)", the others by name alone, and the name order
            // is kept.
            _Press("Show Type");
            Assert.Equal(new[] { "Annual Report", "Research (Beta Program)", "Research (Customer Survey)", "Internal (Office Move)", "Training", "Marketing (Website)" }, _Texts());
            // Pressing again flips ShowType back, so the last row is the plain name.
            _Press("Show Type");
            Assert.Equal("Website", _Texts().Last());
        }

        [Fact]
        public void TheNextStartShowsTheSavedSortAndTypeDisplay()
        {
            _Press("Type");
            _Press("Z-A");
            _Press("Show Type");
            var texts = _Texts();

            // A new start: the settings come from the saved file alone.
            _ResetSort();
            // Rerunning the static initializer reads the file saved by the presses over the reset
            // values, as a new process would.
            typeof(DisplaySort).TypeInitializer.Invoke(null, null);
            using (var form = new MainForm())
            {
                // The new form must list the same texts in the same order, with the saved buttons
                // pressed.
                Assert.Equal(texts, _Texts(form));
                Assert.True(_Button(form, "Type").Checked && _Button(form, "Z-A").Checked && _Button(form, "Show Type").Checked);
            }
        }
    
        [Fact]
        public void CommandsFollowOwnerRightsSelectionAndParent()
        {
            _Select("Website");
            // Assert.Superset passes when every listed command is enabled for Website; others may
            // be enabled too.
            Assert.Superset(new HashSet<string> { "Edit", "EditStatus", "EditPercentComplete", "Delete", "Cut", "Copy" }, _EnabledCommands());

            _Select("Beta Program");
            var enabled = _EnabledCommands();
            // Beta Program gets neither Edit nor NewEmail while Customer Survey gets Edit, so Edit
            // depends on the project selected.
            Assert.DoesNotContain("Edit", enabled);
            Assert.DoesNotContain("NewEmail", enabled);
            _Select("Customer Survey");
            Assert.Contains("Edit", _EnabledCommands());

            _Select();
            // With no selection none of Edit, Delete or Cut is enabled.
            Assert.Empty(_EnabledCommands().Intersect(new[] { "Edit", "Delete", "Cut" }));

            // Reloading under a group through ProjectRefer replaces the rows; there Website offers
            // Copy but not Cut.
            m_panel.LoadEntities(new ParentItem { Id = new Guid("6f1c2a40-0000-4000-8000-0000000000b1"), EntityType = EntityType.GroupType },
                EntityRelationType.ProjectRefer);
            _Select("Website");
            enabled = _EnabledCommands();
            Assert.DoesNotContain("Cut", enabled);
            Assert.Contains("Copy", enabled);
        }

        [Fact]
        public void SelectionShowsTheContentTabsOfOneProject()
        {
            _Select("Website");
            // One selected project gives its own content tabs, which differ between projects; two
            // selected projects leave no tabs.
            Assert.Equal(new[] { "ItemFile", "ItemScan", "ItemObject", "ItemWebPage" }, _Tabs());
            _Select("Annual Report");
            Assert.Equal(new[] { "ItemFile", "ItemScan" }, _Tabs());
            _Select("Annual Report", "Website");
            Assert.Empty(_Tabs());
        }

        [Fact]
        public void PasteOfFilesIsHiddenForAnotherOwnersProjectWithoutAllowSet()
        {
            _Select("Annual Report");
            // With an empty clipboard Paste shows; a file list on it hides Paste for Annual Report
            // but not for Customer Survey.
            Clipboard.Clear();
            Assert.True(_OpenMenu()["Paste"].Available);
            Clipboard.SetFileDropList(new StringCollection { Path.GetTempFileName() });
            Assert.False(_OpenMenu()["Paste"].Available);
            _Select("Customer Survey");
            Assert.True(_OpenMenu()["Paste"].Available);
        }

        [Fact]
        public void DeleteRemovesTheSelectedProject()
        {
            _Select("Training");
            // Delete removes Training from the store, and the reload lists the other five in name
            // order.
            _OpenMenu()["Delete"].PerformClick();
            Assert.Equal(new[] { "Annual Report", "Beta Program", "Customer Survey", "Office Move", "Website" }, _Texts());
        }

        [Fact]
        public void EnableDisableGreysTheProjectAndRestoresIt()
        {
            _Select("Website");
            // The first click disables the enabled Website; the reload clears the selection, so
            // Website is selected again before the second click enables it.
            _OpenMenu()["EnableDisable"].PerformClick();
            Assert.Equal(SystemColors.GrayText, _Item("Website").ForeColor);
            _Select("Website");
            _OpenMenu()["EnableDisable"].PerformClick();
            Assert.NotEqual(SystemColors.GrayText, _Item("Website").ForeColor);
        }
    
        [Fact]
        public void DraggedEntitiesAreLinkedToAProjectWhenTheyHaveAChildRelation()
        {
            // A contact drag allowing only Move gives Link over a project and None over empty
            // space; a project dragged onto a project gives None even with Link allowed.
            var contact = new DataObject(new EntityDragItem { EntityType = EntityType.ContType, DragDropAction = DragDropActionType.DragDropMove });
            Assert.Equal(DragDropEffects.Link, _DragOver(contact, "Website"));
            Assert.Equal(DragDropEffects.None, _DragOver(contact, null));
            var project = new DataObject(new EntityDragItem { EntityType = EntityType.ProjectType, DragDropAction = DragDropActionType.DragDropLink });
            Assert.Equal(DragDropEffects.None, _DragOver(project, "Website"));
        }

        [Fact]
        public void DraggedFilesAreCopiedToAProjectUnlessTheParentRelationIsProjectRefer()
        {
            // A file list becomes an OleFileDragItem in GetDragObject; over a project it gives
            // Copy, over empty space None.
            var files = new DataObject(DataFormats.FileDrop, new[] { Path.GetTempFileName() });
            Assert.Equal(DragDropEffects.Copy, _DragOver(files, "Website"));
            Assert.Equal(DragDropEffects.None, _DragOver(files, null));

            // Under an account through ProjectRefer, files give None even over a listed project.
            m_panel.LoadEntities(new ParentItem { Id = new Guid("6f1c2a40-0000-4000-8000-0000000000a1"), EntityType = EntityType.AcctType },
                EntityRelationType.ProjectRefer);
            Assert.Equal(DragDropEffects.None, _DragOver(files, "Customer Survey"));
        }

        [Fact]
        public void DraggedItemsGiveTheActionsTheirSourceAllows()
        {
            // An email drag allowing all three actions gives Move and Link over a project, without
            // Copy, and None over empty space.
            var email = new DataObject(new DragItem<NewEmailEventArgs>
            {
                DragDropAction = DragDropActionType.DragDropMove | DragDropActionType.DragDropLink | DragDropActionType.DragDropCopy,
                ListViews = { new NewEmailEventArgs { IsKnown = true } }
            });
            Assert.Equal(DragDropEffects.None, _DragOver(email, null));
            Assert.Equal(DragDropEffects.Move | DragDropEffects.Link, _DragOver(email, "Website"));

            var depot = new DataObject(new DragItem<DepotItem> { DragDropAction = DragDropActionType.DragDropCopy });
            Assert.Equal(DragDropEffects.Copy, _DragOver(depot, "Website"));
        }
    }
}
