using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;

using PELDEBEX.Client.Access.Cache.Shared;
using PELDEBEX.Client.Entity;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Business;
using PELDEBEX.Client.Framework.Entity.EntityPanel.Types;

namespace PELDEBEX.Client
{
    public static class Program
    {
        /// <summary>
        /// Sign in as the LoginUserId setting, load the project store and show the main window.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Global.Global.LoginUserId = Guid.Parse(ConfigurationManager.AppSettings["LoginUserId"]);
            ProjectDB.Load(ConfigurationManager.AppSettings["ProjectStore"]);
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }

    /// <summary>
    /// The project panel above the content tabs of its selection.
    /// </summary>
    public class MainForm : Form, IMultiPanel
    {
        private readonly TabControl m_tabs = new TabControl { Dock = DockStyle.Bottom };

        public MainForm()
        {
            Text = "Projects";
            var panel = new CtrlProjectPanel(this) { Dock = DockStyle.Fill };
            Controls.Add(panel);
            Controls.Add(m_tabs);
            panel.LoadEntities(null, EntityRelationType.None);
        }

        /// <summary>
        /// One tab for each content item of the selection.
        /// </summary>
        public void ShowContentItems(IList<ItemType> items)
        {
            m_tabs.TabPages.Clear();
            foreach (var item in items)
            {
                m_tabs.TabPages.Add(item.ToString(), item.ToString());
            }
        }
    }
}
