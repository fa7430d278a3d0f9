// Stand-in for four outside libraries the game names only in `using` lines: Rewired (input),
// GameCenterExtension (iOS Game Center), MelriRen and MBUnityCommons (the developer's helper
// libraries). No game file calls anything in them, so each namespace is declared and left empty.
namespace Rewired { }
namespace GameCenterExtension { }
namespace MelriRen { }
namespace MBUnityCommons { }
