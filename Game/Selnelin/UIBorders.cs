using UnityEngine;

namespace Selnelin {
    /// <summary>
    /// The screen border panel held by GameUI.
    /// </summary>
    public class UIBorders : MonoBehaviour {
    }
}
