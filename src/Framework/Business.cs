using System;
using System.Collections.Generic;

using PELDEBEX.Client.Framework.Entity.EntityPanel.Types;

namespace PELDEBEX.Client.Framework.Business
{
    public enum EntityType
    {
        ProjectType,
        GroupType,
        ContType,
        AcctType,
        OppType
    }

    public enum EntityRelationType
    {
        None,
        ProjectContact,
        ProjectRefer
    }

    /// <summary>
    /// An entity that a panel lists.
    /// </summary>
    public interface IEntityItem
    {
        Guid Id { get; }
        EntityType EntityType { get; }
        bool Disabled { get; }
    }
}

namespace PELDEBEX.Client.Framework
{
    /// <summary>
    /// The window that holds a panel and shows the content tabs of its selection.
    /// </summary>
    public interface IMultiPanel
    {
        void ShowContentItems(IList<ItemType> items);
    }
}

namespace PELDEBEX.ServerCluster.Object
{
    public interface IOwnerBase
    {
        Guid OwnerId { get; }
    }

    public class NoteListView
    {
    }

    public class TaskListView
    {
    }

    public class OpportunityListView
    {
    }
}

namespace PELDEBEX.ServerCluster.License
{
    public enum ClientFeatureType
    {
        Appointments,
        Notes,
        BulkEmail,
        TaskWorkflow,
        Infobar,
        Emails,
        Tasks
    }
}

namespace PELDEBEX.ServerCluster.Module
{
    /// <summary>
    /// The content a project lets users other than its owner create.
    /// </summary>
    [Flags]
    public enum ProjectCreate
    {
        AllowEmail = 1,
        AllowAppointment = 2,
        AllowNote = 4,
        AllowTask = 8,
        AllowOpp = 16,
        AllowSet = 32
    }
}

namespace PELDEBEX.Client.Global
{
    using PELDEBEX.ServerCluster.License;

    public static class Global
    {
        public static Guid LoginUserId { get; set; }

        /// <summary>
        /// Whether the licence grants the client feature.
        /// </summary>
        public static bool IsEnabled(ClientFeatureType feature)
        {
            return LicenseServer.IsLicensed(feature);
        }
    }
}
