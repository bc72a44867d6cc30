// The way into the character builder: a DHGoToCharacterBuilder button on the main canvas (top right), which saves
// the house and loads the scene "CharacterBuilder"; and the makeup layer of the house's character, which the
// builder reads when it loads her.
using Dollhouse.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Dollhouse.Start
{
    public static partial class HouseScene
    {
        static partial void AddBuilderButton()
        {
            GameObject go = new GameObject("CharacterBuilderButton", typeof(RectTransform));
            go.transform.SetParent(Canvas.transform, false);
            RectTransform rect = (RectTransform)go.transform;
            rect.anchoredPosition = new Vector2(440f, 300f);
            rect.sizeDelta = new Vector2(100f, 100f);
            go.AddComponent<Image>().sprite = Art.Sprite("CharacterBuilderButton");
            go.AddComponent<Button>();
            go.AddComponent<DHGoToCharacterBuilder>();

            if (Character != null)
                BuilderScene.AddMakeup(Character);
        }
    }
}
