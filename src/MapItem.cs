using UnityEngine;

/// <summary>
/// Base class for touchable map items.
/// </summary>
public abstract class MapItem : MonoBehaviour {

    /// <summary>
    /// Mouses down.
    /// </summary>
    /// <param name="pos">Position.</param>
    public abstract void MouseDown(Vector3 pos, Vector3 gPos);

    /// <summary>
    /// Mouses up.
    /// </summary>
    /// <param name="pos">Position.</param>
    public abstract void MouseUp(Vector3 pos);

    /// <summary>
    /// Mouses hold.
    /// </summary>
    /// <param name="pos">Position.</param>
    public abstract void MouseHold(Vector3 pos);
}
