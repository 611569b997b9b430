// Stand-ins for four small asset-store packages the project imports: Odin Inspector's
// SerializedMonoBehaviour (Sirenix.OdinInspector), Paroxe's Super Calendar (the picked date),
// Microsoft App Center (a crash service: no behaviour) and MHLab's patcher (namespace only).
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class SerializedMonoBehaviour : MonoBehaviour
    {
    }
}

namespace Paroxe.SuperCalendar
{
    public class Calendar : MonoBehaviour
    {
        /// <summary>
        /// The picked date; today until one is picked.
        /// </summary>
        public DateTime DateTime { get; set; } = System.DateTime.Today;
    }
}

namespace Microsoft.AppCenter
{
    public class AppCenterBehavior : MonoBehaviour
    {
    }

    [Serializable]
    public class AppCenterSettingsAdvanced
    {
    }
}

namespace MHLab.Patch.Utilities.IO.Json
{
    /// <summary>
    /// Only there so that the namespace exists for the project's using lines.
    /// </summary>
    internal static class Placeholder
    {
    }
}
