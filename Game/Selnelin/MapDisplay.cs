using UnityEngine;

namespace Selnelin {
    /// <summary>
    /// The map panel held by GameUI.
    /// </summary>
    public class MapDisplay : MonoBehaviour {
    }
}
