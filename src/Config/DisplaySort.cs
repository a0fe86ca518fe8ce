/*
 * Holds the panels' sort and display settings as static state, filled once from a key=value
 * settings file by the static constructor and written back in the same format by SaveConfig, so a
 * saved file is read again on the next start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using PELDEBEX.Client.Framework.Business;

namespace PELDEBEX.Client.Config
{
    /// <summary>
    /// How the panels sort and show their entities. Read from the user's settings file on first
    /// use, written back by SaveConfig.
    /// </summary>
    public class DisplaySort
    {
        /// <summary>
        /// Set once, when the type is first used, under the user's application-data folder.
        /// </summary>
        private static readonly string m_path = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PELDEBEX", "DisplaySort.config");

        private static readonly DisplaySort m_instance = new DisplaySort();

        /// <summary>
        /// One entry for every EntityType, each true until a line of the file says otherwise.
        /// </summary>
        public static IDictionary<EntityType, bool> IfArrangeAtoZ { get; } =
            Enum.GetValues(typeof(EntityType)).Cast<EntityType>().ToDictionary(t => t, t => true);

        public static bool ShowType { get; set; }

        public static bool SortByType { get; set; }

        static DisplaySort()
        {
            if (!File.Exists(m_path)) return;
            foreach (var pair in File.ReadAllLines(m_path).Select(l => l.Split('=')))
            {
                // bool.Parse accepts True or False in any letter case; a line without '=' has no
                // pair[1] and throws.
                var value = bool.Parse(pair[1]);
                if (pair[0] == nameof(ShowType))
                {
                    ShowType = value;
                }
                else if (pair[0] == nameof(SortByType))
                {
                    SortByType = value;
                }
                else
                {
                    // Any other key must name an EntityType or Enum.Parse throws; for example the
                    // line ProjectType=False sets IfArrangeAtoZ[ProjectType] to false.
                    IfArrangeAtoZ[(EntityType)Enum.Parse(typeof(EntityType), pair[0])] = value;
                }
            }
        }

        public static DisplaySort InstanceOf()
        {
            return m_instance;
        }

        public void SaveConfig()
        {
            // One Key=Value line per dictionary entry, then ShowType and SortByType; bool prints
            // as True or False, which the static constructor's bool.Parse reads back.
            var lines = IfArrangeAtoZ.Select(p => $"{p.Key}={p.Value}").ToList();
            lines.Add($"{nameof(ShowType)}={ShowType}");
            lines.Add($"{nameof(SortByType)}={SortByType}");
            Directory.CreateDirectory(Path.GetDirectoryName(m_path));
            File.WriteAllLines(m_path, lines);
        }
    }
}
