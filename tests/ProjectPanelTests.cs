using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using PELDEBEX.Client;
using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Entity;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Windows.ListView;
using Xunit;

namespace PELDEBEX.Client.Tests
{
    /// <summary>
    /// The project panel as MainForm creates it, over the store stubs/projects.xml.
    /// </summary>
    public class ProjectPanelTests : IDisposable
    {
        private static readonly Guid LoginUserId = new Guid("6f1c2a40-0000-4000-8000-000000000001");

        private readonly MainForm m_form;
        private readonly CtrlProjectPanel m_panel;
        private readonly CtrlListView m_listView;

        public ProjectPanelTests()
        {
            // Keep the saved sort of the tests away from the user's own.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "ProjectPanelTests"));
            Global.Global.LoginUserId = LoginUserId;
            ProjectDB.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/projects.xml"));
            m_form = new MainForm();
            m_panel = m_form.Controls.OfType<CtrlProjectPanel>().Single();
            m_listView = m_panel.Controls.OfType<CtrlListView>().Single();
        }

        public void Dispose()
        {
            m_form.Dispose();
        }

        private string[] _Texts()
        {
            return m_listView.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
        }

        [Fact]
        public void MainFormListsTheStoreInTheComparersOrder()
        {
            var expected = ProjectDB.ProjectsFromEntity(null, EntityRelationType.None)
                .Select(p => new ProjectBindItem { EntityItem = p })
                .OrderBy(b => b, new ProjectComparer()).Select(b => b.Text);

            Assert.Equal(expected, _Texts());
            Assert.Equal(6, m_listView.Items.Count);
            Assert.Equal(SystemColors.GrayText, m_listView.Items.Cast<ListViewItem>().Single(i => i.Text == "Office Move").ForeColor);
        }
    }
}
