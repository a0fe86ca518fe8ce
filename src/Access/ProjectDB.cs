using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using PELDEBEX.Client.Framework.Business;
using PELDEBEX.ServerCluster.Module;
using PELDEBEX.ServerCluster.Object;

namespace PELDEBEX.Client.Access.Cache.Shared
{
    /// <summary>
    /// The client's copy of a project of the server.
    /// </summary>
    [XmlType("Project")]
    public class ProjectItem : IEntityItem, IOwnerBase
    {
        public Guid Id { get; set; }
        public EntityType EntityType => EntityType.ProjectType;
        public bool Disabled { get; set; }
        public Guid OwnerId { get; set; }
        public string ProjectName { get; set; }
        public string TypeName { get; set; }
        public int IconIndex { get; set; }
        public ProjectCreate AllowItemPanels { get; set; }
        public bool AllowEditAll { get; set; }
        public bool AllowEditStatus { get; set; }
        public bool AllowEditPercentComplete { get; set; }

        /// <summary>
        /// The entities that list this project, each through its relation.
        /// </summary>
        public List<ProjectLink> Links { get; set; } = new List<ProjectLink>();
    }

    public class ProjectLink
    {
        [XmlAttribute]
        public Guid EntityId { get; set; }

        [XmlAttribute]
        public EntityRelationType Relation { get; set; }
    }

    /// <summary>
    /// The projects of the store, kept in memory for the run: changes are not written back.
    /// </summary>
    public static class ProjectDB
    {
        private static List<ProjectItem> m_projects = new List<ProjectItem>();

        public static void Load(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                var serializer = new XmlSerializer(typeof(List<ProjectItem>), new XmlRootAttribute("Projects"));
                m_projects = (List<ProjectItem>)serializer.Deserialize(stream);
            }
        }

        /// <summary>
        /// Every project for a null entity, else the projects linked to it through the relation.
        /// </summary>
        public static IList<ProjectItem> ProjectsFromEntity(IEntityItem entity, EntityRelationType relation)
        {
            return m_projects.Where(p => entity == null
                || p.Links.Any(l => l.EntityId == entity.Id && l.Relation == relation)).ToList();
        }

        public static ProjectItem ProjectFromProjectId(Guid id)
        {
            return m_projects.FirstOrDefault(p => p.Id == id);
        }

        public static void Delete(object sender, Guid id)
        {
            m_projects.RemoveAll(p => p.Id == id);
        }

        public static void EnableDisable(object sender, IList<Guid> ids, bool ifDisable)
        {
            foreach (var project in m_projects.Where(p => ids.Contains(p.Id)))
            {
                project.Disabled = ifDisable;
            }
        }
    }
}
