// The services and the cross-promotion of the house: the main canvas with its screens and popups, the
// ServicesManager that starts Firebase, the store validation, AppsFlyer and then the canvas, the ParseManager,
// the Notification and the UpdateDialog.
using Dollhouse.Core;
using UnityEngine;
using UnityEngine.UI;
using Zalmera;

namespace Dollhouse.Start
{
    public static partial class HouseScene
    {
        // The main canvas (DontDestroyOnLoad), later children on top: the in-game cross-promo buttons, the banner
        // popup, the cross-promo screen (Escape closes it first), the parental gate and the message popup.
        static void BuildCanvas()
        {
            // Sets the shared Canvas field so that every child below hangs under the main canvas.
            // Build reassigns the field to HouseCanvas right after this method returns, so the
            // later part builders never see this canvas through it.
            Canvas = Dollhouse.Start.Build.Root("UICanvasMainScene");
            Canvas.AddComponent<UnityEngine.Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            UICanvasMainScene main = Canvas.AddComponent<UICanvasMainScene>();

            // The in-game button and the show button mirror each other at x −260 and 260, 310 up,
            // with the same art. The first is typed as a plain Button clickable; the second gets a
            // Unity Button instead.
            Dollhouse.Start.Build.Ui(Canvas, "CrossPromoInGameButton", -260f, 310f, 80f, 80f, "CrossPromoButton").gameObject.AddComponent<UIButtonCrossPromoInGame>().type = UIClickable.Type.Button;
            RectTransform show = Dollhouse.Start.Build.Ui(Canvas, "ShowCrossPromoButton", 260f, 310f, 80f, 80f, "CrossPromoButton");
            // Pointing the Unity Button at the Image that Ui made lets the press transitions tint
            // that graphic.
            show.gameObject.AddComponent<Button>().image = show.GetComponent<Image>();
            show.gameObject.AddComponent<UIShowCrossPromoButton>();

            // The popup itself has no sprite. Its clickable part is a small-banner child of the
            // same 360×80 size, centred on it.
            main.popUpBanner = Dollhouse.Start.Build.Ui(Canvas, "PopUpBanner", 0f, 310f, 360f, 80f, null).gameObject.AddComponent<UIPopUpBanner>();
            main.popUpBanner.bannerBtn = PromoBanner(main.popUpBanner.gameObject, "popup_banner", 0f, 0f, 360f, 80f, UIClickable.Type.SmallBanner);

            // The screen's content is laid out at twice the screen's size and shown at half scale, so that the
            // icons (730 below the top) are on the screen.
            RectTransform screen = Stretch(Dollhouse.Start.Build.Ui(Canvas, "ScreenCrossPromo", 0f, 0f, 0f, 0f, "CrossPromoBackground"));
            // The chained assignment stores the screen both on the main canvas and in a local for
            // the wiring below.
            UIScreenCrossPromo crossPromo = main.screenCrossPromo = screen.gameObject.AddComponent<UIScreenCrossPromo>();
            crossPromo.scrollView = Dollhouse.Start.Build.Ui(screen.gameObject, "ScrollView", 0f, 0f, 2560f, 1440f, null);
            // At half scale the 2560×1440 layout occupies 1280×720 on the canvas.
            crossPromo.scrollView.localScale = new Vector3(0.5f, 0.5f, 1f);
            // Top anchors the container at the scroll view's top edge. The negative y values below
            // then stack downward: TopContent spans −60 to −660, MiddleContent −660 to −720, and
            // BottomContent −730 to −1130.
            crossPromo.scrollViewContainer = Top(Dollhouse.Start.Build.Ui(crossPromo.scrollView.gameObject, "Container", 0f, 0f, 2560f, 1440f, null));
            GameObject container = crossPromo.scrollViewContainer.gameObject;
            crossPromo.topContent = Top(Dollhouse.Start.Build.Ui(container, "TopContent", 0f, -60f, 2400f, 600f, null)).gameObject.AddComponent<UIScreenCrossPromoTopContent>();
            // Inside the 2400-wide top content (−1200 to 1200), the banner at −300 with width 1600
            // spans −1100 to 500. The icon at 850 with width 400 spans 650 to 1050, so the two do
            // not overlap.
            crossPromo.topContent.banner = PromoBanner(crossPromo.topContent.gameObject, "promo_banner", -300f, 0f, 1600f, 500f, UIClickable.Type.BigBanner);
            crossPromo.topContent.icon = PromoIcon(Dollhouse.Start.Build.Ui(crossPromo.topContent.gameObject, "Icon", 850f, 0f, 400f, 400f, null).gameObject, "promo_icon");
            crossPromo.middleContent = Top(Dollhouse.Start.Build.Ui(container, "MiddleContent", 0f, -660f, 2400f, 60f, null));
            crossPromo.middleContent.gameObject.AddComponent<Text>().text = "More games";
            crossPromo.bottomContent = Top(Dollhouse.Start.Build.Ui(container, "BottomContent", 0f, -730f, 2400f, 400f, null)).gameObject.AddComponent<UIScreenCrossPromoBottomContent>();
            // The bottom content's children are laid out in a centred row by CrossPromoIconRow,
            // every frame.
            crossPromo.bottomContent.gameObject.AddComponent<CrossPromoIconRow>();
            // The callback shapes the prefab. Main keeps the prefab's UIIconCrossPromo, which
            // PromoIcon adds with no uniqueID.
            main.crossPromoIconPrefab = StandIn.Host.Prefab("CrossPromoIcon", go =>
            {
                // The RectTransform is added first and sized to match the 300×300 default icon
                // sprite. Only then do the Image and the check mark go on.
                go.AddComponent<RectTransform>().sizeDelta = new Vector2(300f, 300f);
                PromoIcon(go, null);
            }).GetComponent<UIIconCrossPromo>();

            // Stretch makes the gate cover the whole canvas, with the 700×420 math board centred
            // on it.
            RectTransform parental = Stretch(Dollhouse.Start.Build.Ui(Canvas, "ScreenParentalControl", 0f, 0f, 0f, 0f, "ParentalBackground"));
            UIScreenParentalControl gate = main.screenParentalControl = parental.gameObject.AddComponent<UIScreenParentalControl>();
            gate.mathBoard = Dollhouse.Start.Build.Ui(parental.gameObject, "MathBoard", 0f, 0f, 700f, 420f, "MathBoard").gameObject.AddComponent<UIMathBoard>();
            gate.mathBoard.type = UIPopup.Type.Board;
            gate.mathBoard.txtQuestion = PromoText(gate.mathBoard.gameObject, "Question", 0f, 140f, "");
            gate.mathBoard.txtBtnAnswers = new UITextButton[3];
            // The three answers sit at x = −220 + 220·i, that is −220, 0 and 220. Being 160 wide,
            // they leave 60 between neighbours.
            for (int i = 0; i < 3; i++)
            {
                UITextButton answer = Dollhouse.Start.Build.Ui(gate.mathBoard.gameObject, "Answer" + i, -220f + 220f * i, 0f, 160f, 120f, "AnswerButton").gameObject.AddComponent<UITextButton>();
                answer.type = UIClickable.Type.Answer;
                // The ids run answer_0 to answer_2, matching the index in txtBtnAnswers.
                answer.uniqueID = "answer_" + i;
                answer.txt = PromoText(answer.gameObject, "Text", 0f, 0f, "");
                // Stretching replaces the 500×60 box that PromoText gives with the button's own
                // 160×120 area.
                Stretch(answer.txt.rectTransform);
                gate.mathBoard.txtBtnAnswers[i] = answer;
            }
            // The question sits 140 above the answers and the retry text 140 below them.
            gate.mathBoard.txtTryAgain = PromoText(gate.mathBoard.gameObject, "TryAgain", 0f, -140f, "Try again!");
            gate.btnClose = Dollhouse.Start.Build.Ui(parental.gameObject, "Close", 330f, 200f, 60f, 60f, "CloseButton").gameObject.AddComponent<UIClickable>();
            gate.btnClose.type = UIClickable.Type.Button;

            main.popUpMessage = Dollhouse.Start.Build.Ui(Canvas, "PopUpMessage", 0f, 0f, 600f, 300f, "MessagePopup").gameObject.AddComponent<UIPopUpMessage>();
            main.popUpMessage.type = UIPopup.Type.Message;
            // This label is not stored in any field, so its text stays fixed.
            PromoText(main.popUpMessage.gameObject, "Text", 0f, 50f, "No internet connection. Please try again later.");
            main.popUpMessage.btnOk = Dollhouse.Start.Build.Ui(main.popUpMessage.gameObject, "Ok", 0f, -80f, 160f, 80f, "OkButton").gameObject.AddComponent<UIClickable>();
            main.popUpMessage.btnOk.type = UIClickable.Type.Ok;
        }

        static partial void AddServices()
        {
            // The services with the ParseManager, the Notification and the update prompt live on across scene loads:
            // they are made at the first load of the house alone, as a scene loaded once would hold them. At a later
            // load the kept main canvas starts again, to follow the new house's camera manager.
            if (FBManager.Instance != null)
            {
                // With the services already present, only the kept main canvas is re-initialized.
                // The return skips building a second set of services, Notification and update
                // dialog.
                UICanvasMainScene.Instance.Initialize();
                return;
            }
            GameObject services = Dollhouse.Start.Build.Root("ServicesManager");
            services.AddComponent<ServicesManager>();
            Dollhouse.Start.Build.Child(services, "ParseManager").AddComponent<ParseManager>();
            GameObject firebase = Dollhouse.Start.Build.Child(services, "FBManager");
            firebase.AddComponent<FBManager>();
            firebase.AddComponent<FBAnalytics>();
            // GameName here is the class's constant, so the topic stays "house". That holds even
            // when AddSaving has given the game manager another name from DOLLHOUSE_GAME.
            firebase.AddComponent<FBMessaging>().topic = GameName;
            GameObject validation = Dollhouse.Start.Build.Child(services, "StoreValidation");
            validation.AddComponent<StoreValidationManager>();
            validation.AddComponent<StoreValidation>();
            Dollhouse.Start.Build.Child(services, "Appsflyer").AddComponent<Appsflyer>().AppsFlyerKey = "standin-appsflyer-key";

            // Notification starts with an empty values list.
            Dollhouse.Start.Build.Root("Notification").AddComponent<Notification>().values = new System.Collections.Generic.List<string>();

            GameObject canvas = Dollhouse.Start.Build.Root("UpdateDialogCanvas");
            canvas.AddComponent<UnityEngine.Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            // The 600×400 dialog spans −200 to 200 vertically. Yes and No, 80 tall at y −120, sit
            // in its lower part from −160 to −80, mirrored at x −120 and 120.
            RectTransform dialog = Dollhouse.Start.Build.Ui(canvas, "UpdateDialog", 0f, 0f, 600f, 400f, "UpdateDialog");
            dialog.gameObject.AddComponent<Button>().image = dialog.GetComponent<Image>();
            UpdateDialog update = dialog.gameObject.AddComponent<UpdateDialog>();
            update.YesButton = Dollhouse.Start.Build.Ui(dialog.gameObject, "Yes", -120f, -120f, 160f, 80f, "YesButton").gameObject;
            update.YesButton.AddComponent<Button>().image = update.YesButton.GetComponent<Image>();
            update.NoButton = Dollhouse.Start.Build.Ui(dialog.gameObject, "No", 120f, -120f, 160f, 80f, "NoButton").gameObject;
            update.NoButton.AddComponent<Button>().image = update.NoButton.GetComponent<Image>();
        }

        static RectTransform Stretch(RectTransform rect)
        {
            // Full anchors with a zero sizeDelta make the rect exactly its parent's size, offset
            // by any anchoredPosition. Every caller passes 0,0, so each rect fills its parent. The
            // rect is returned for chaining.
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            return rect;
        }

        // Hung from the top of its parent.
        static RectTransform Top(RectTransform rect)
        {
            // The pivot moves to the top together with the anchors. A y of −60 therefore puts the
            // rect's top edge 60 below the parent's top edge.
            rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(0.5f, 1f);
            return rect;
        }

        static Text PromoText(GameObject parent, string name, float x, float y, string text)
        {
            // Every label gets the same 500×60 box unless a caller resizes it, as the answers do.
            Text label = Dollhouse.Start.Build.Ui(parent, name, x, y, 500f, 60f, null).gameObject.AddComponent<Text>();
            label.text = text;
            return label;
        }

        static UILoading PromoLoader(GameObject parent)
        {
            RectTransform loader = Dollhouse.Start.Build.Ui(parent, "Loader", 0f, 0f, 64f, 64f, "LoadingSpinner");
            // Turning off raycasts keeps the spinner, drawn over its parent, from catching taps
            // meant for the banner or icon.
            loader.GetComponent<Image>().raycastTarget = false;
            return loader.gameObject.AddComponent<UILoading>();
        }

        static UIBannerCrossPromo PromoBanner(GameObject parent, string uniqueID, float x, float y, float width, float height, UIClickable.Type type)
        {
            // The banner's image is the Image that Ui created for the CrossPromoBanner art.
            RectTransform rect = Dollhouse.Start.Build.Ui(parent, "Banner", x, y, width, height, "CrossPromoBanner");
            UIBannerCrossPromo banner = rect.gameObject.AddComponent<UIBannerCrossPromo>();
            banner.type = type;
            banner.uniqueID = uniqueID;
            banner.imgBanner = rect.GetComponent<Image>();
            banner.loader = PromoLoader(rect.gameObject);
            banner.showLoader = true;
            return banner;
        }

        // A game's icon, with its check mark (installed) and spinner; the bottom content's are made from a prefab.
        static UIIconCrossPromo PromoIcon(GameObject go, string uniqueID)
        {
            // The Image is added here by PromoIcon itself, so callers pass objects built with no
            // sprite name.
            UIIconCrossPromo icon = go.AddComponent<UIIconCrossPromo>();
            icon.type = UIClickable.Type.Icon;
            icon.uniqueID = uniqueID;
            icon.defaultImg = Art.Sprite("CrossPromoIcon", 300, 300);
            icon.imgIcon = go.AddComponent<Image>();
            icon.imgIcon.sprite = icon.defaultImg;
            // On the 300×300 icon (−150 to 150), the 80-wide mark at (100, −100) spans 60 to 140
            // and −140 to −60, which is the lower-right corner.
            icon.imgCheckMark = Dollhouse.Start.Build.Ui(go, "CheckMark", 100f, -100f, 80f, 80f, "CheckMark").GetComponent<Image>();
            icon.loader = PromoLoader(go);
            return icon;
        }
    }

    // Stands in for the layout group that set the cross-promo icons in a row.
    public class CrossPromoIconRow : MonoBehaviour
    {
        /// <summary>
        /// With 300-wide icons, a spacing of 450 leaves 150 between them.
        /// </summary>
        public float spacing = 450f;

        void LateUpdate()
        {
            // Each child is offset by its distance from the middle index. Three children get −450,
            // 0 and 450; four get −675, −225, 225 and 675. Because this runs every LateUpdate,
            // icons added later are placed too. Every child must have a RectTransform for the
            // cast.
            for (int i = 0; i < transform.childCount; i++)
                ((RectTransform)transform.GetChild(i)).anchoredPosition = new Vector2((i - (transform.childCount - 1) / 2f) * spacing, 0f);
        }
    }
}
