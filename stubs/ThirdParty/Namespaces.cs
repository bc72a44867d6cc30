// Stand-in for the outside libraries that the scripts name only in using-lines (DOTween, MasterAudio, MsgPack, ...): nothing of theirs is used.
// A namespace exists for a referencing assembly only when a type is declared in it (an empty
// `namespace X {}` leaves `using X;` failing with CS0246), so each gets one internal anchor class.

namespace DG.Tweening { internal static class NamespaceAnchor {} }
namespace DG.Tweening.Core { internal static class NamespaceAnchor {} }
namespace DG.Tweening.Plugins.Options { internal static class NamespaceAnchor {} }
namespace DarkTonic.MasterAudio { internal static class NamespaceAnchor {} }
namespace MsgPack { internal static class NamespaceAnchor {} }
namespace DataTools.FastSerializer { internal static class NamespaceAnchor {} }
namespace SerializationBase { internal static class NamespaceAnchor {} }
namespace PigeonCoopToolkit.Effects.Trails { internal static class NamespaceAnchor {} }
namespace DentedPixel { internal static class NamespaceAnchor {} }
namespace Melravex.Scripting { internal static class NamespaceAnchor {} }
namespace RALREREX.DH.Core.Utilities.Extensions { internal static class NamespaceAnchor {} }
namespace Valve.VR { internal static class NamespaceAnchor {} }
