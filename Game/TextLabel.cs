using System;

using UnityEngine;

/// <summary>
/// A UI label; UIData keeps one font config per font type, in enum order.
/// </summary>
public class TextLabel : MonoBehaviour {
    public enum FontType {
    }

    [Serializable]
    public class FontConfig {
    }
}
