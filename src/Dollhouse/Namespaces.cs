/*
 * Namespaces that the scripts name in using-lines but that hold nothing the game uses. Each
 * gets an internal anchor so that its using-line compiles. Dollhouse.Action and Dollhouse.Scene
 * are left out: inside the Dollhouse namespaces they would hide System.Action and
 * UnityEngine.SceneManagement.Scene.
 */
namespace Dollhouse.API { internal static class NamespaceAnchor { } }
namespace Dollhouse.Audio { internal static class NamespaceAnchor { } }
namespace Dollhouse.Code.Localization.SmartString { internal static class NamespaceAnchor { } }
namespace Dollhouse.Common { internal static class NamespaceAnchor { } }
namespace Dollhouse.Core.Parsing { internal static class NamespaceAnchor { } }
namespace Dollhouse.Creator { internal static class NamespaceAnchor { } }
namespace Dollhouse.Dialogue { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.ActiveState { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.Async { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.Higgs { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.QATracking { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.RandomItem { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.Reward { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.SpawnQuest { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.SpawnQuest.Action { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.SpawnQuest.Activity.Basic { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.SpawnQuest.Activity.Contest { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.SpawnQuest.Activity.GetHome { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.SpawnQuest.Activity.Horoscope { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.SpawnQuest.Activity.TheaterStage { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.SpawnQuest.Activity.TimeManipulator { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.SpawnQuest.Base { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.SpawnQuest.Behavior { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.SpawnQuest.Conditions { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.SpawnQuest.DataStructure { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.SpawnQuest.Entity { internal static class NamespaceAnchor { } }
namespace Dollhouse.Extension.SpawnQuest.General { internal static class NamespaceAnchor { } }
namespace Dollhouse.Helpers { internal static class NamespaceAnchor { } }
namespace Dollhouse.Level { internal static class NamespaceAnchor { } }
namespace Dollhouse.Localization { internal static class NamespaceAnchor { } }
namespace Dollhouse.MasterConstructor { internal static class NamespaceAnchor { } }
namespace Dollhouse.Misc { internal static class NamespaceAnchor { } }
namespace Dollhouse.Models.CharacterCreator { internal static class NamespaceAnchor { } }
namespace Dollhouse.Player { internal static class NamespaceAnchor { } }
namespace Dollhouse.Questing { internal static class NamespaceAnchor { } }
namespace Dollhouse.UI { internal static class NamespaceAnchor { } }
namespace Dollhouse.Universal.UI { internal static class NamespaceAnchor { } }
namespace Dollhouse.Utilities { internal static class NamespaceAnchor { } }
namespace Dollhouse.Utils { internal static class NamespaceAnchor { } }
namespace Dollhouse.VR { internal static class NamespaceAnchor { } }
