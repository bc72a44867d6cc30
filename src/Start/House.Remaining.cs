// The remaining parts of the house: the camera effects on the game camera, and the serialization test on an
// object with a target (key S serializes it, key D reads it back as a new object).
using Dollhouse.Core;
using UnityEngine;

namespace Dollhouse.Start
{
    public static partial class HouseScene
    {
        static partial void AddRemaining()
        {
            GameCamera.gameObject.AddComponent<DHCameraEffects>();

            GameObject test = Dollhouse.Start.Build.Root("SerializationTest");
            test.transform.position = new Vector3(-10f, 5f, 0f);
            Dollhouse.Start.Build.Child(test, "Target", 1f, 0f).AddComponent<TextMesh>().text = "target";
            test.AddComponent<SerializationTest>();
        }
    }
}
