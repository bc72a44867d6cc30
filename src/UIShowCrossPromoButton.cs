/*
 * Keeps the in-game cross-promo button hidden until the main canvas raises OnShowInGameBtn, and
 * makes a click open the cross-promo screen. Start subscribes and OnDestroy unsubscribes, both
 * only when the canvas instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShowCrossPromoButton : MonoBehaviour
{
    void Start()
    {
        if (Zalmera.UICanvasMainScene.Instance != null)
        {
            Zalmera.UICanvasMainScene.Instance.OnShowInGameBtn += HandleShowButton;

            Button btn = GetComponent<Button>();
            btn.onClick.AddListener(delegate ()
            {
                Zalmera.UICanvasMainScene.Instance.ShowScreen(Zalmera.UIScreen.Type.CrossPromo);
            });

            gameObject.SetActive(Zalmera.UICanvasMainScene.Instance.doNotDisableCrossPromoInGameButton);
        }
    }

    void OnDestroy()
    {
        if (Zalmera.UICanvasMainScene.Instance != null)
        {
            Zalmera.UICanvasMainScene.Instance.OnShowInGameBtn -= HandleShowButton;
        }
    }

    void HandleShowButton()
    {
        // Sets the shared flag so that buttons whose Start runs later begin active.
        Zalmera.UICanvasMainScene.Instance.doNotDisableCrossPromoInGameButton = true;
        gameObject.SetActive(true);
    }
}
