// Stand-ins for namespaces that the game's files import and never call.
namespace Facebook.Unity { }
namespace Firebase.Analytics { }
namespace Firebase.Messaging { }
namespace PlayFab { }
namespace PlayFab.ClientModels { }
namespace Photon.Pun { }
namespace ExitGames.Client.Photon { }
namespace Crosstales.BWF { }
namespace I2.Loc { }
namespace Internationalization { }
namespace UnityEngine.EventSystems { }
namespace UnityEngine.Advertisements { }
namespace UnityEngine.Purchasing { }
