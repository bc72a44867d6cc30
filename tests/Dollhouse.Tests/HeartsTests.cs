/*
 * Covers hearts in the Kitchen, the heart bar, the gift screen, daily rewards, the inventory and a
 * paged list, all in the started house. State is read from DHSaveManager's data and from the save
 * files it writes. StartInKitchen sets the heart count, collects the day and saves before moving
 * the camera, so the file starts in step with memory. LightSave reads the general save file as
 * text, so tests can check what reached disk.
 */
using System;
using System.IO;
using Dollhouse.Core;
using Dollhouse.Start;
using UnityEngine;
using Xunit;

namespace Dollhouse.Tests
{
    public class HeartsTests
    {
        /// <summary>
        /// Shortcut to the shared save manager; tests write its fields directly.
        /// </summary>
        static DHSaveManager Save { get { return ManagerSingleton<DHSaveManager>.Instance; } }

        // The started house with today's reward taken (so its panel stays shut), then the Kitchen.
        static void StartInKitchen(int hearts = 0)
        {
            TestGame.StartHouse();
            // Set before Save() so the starting count also reaches the file.
            Save.commonData.Hearts = hearts;
            Save.dailyGifts.CollectDay();
            Save.Save();
            TapAt("LivingRoom/NavigatorToKitchen");
            // Time for the camera to settle in the Kitchen.
            TestGame.Run("wait 2");
        }

        static void TapAt(string path)
        {
            // Each tap is followed by 0.5 s for its effect to start.
            TestGame.Run("tap " + TestGame.At(TestGame.Find(path).transform.position), "wait 0.5");
        }

        static string LightSave()
        {
            // Tests search this text for "\"_hearts\":N", so the heart count must be stored in the
            // file under that key.
            return File.ReadAllText(DHSaveManager.GeneralPath());
        }

        [Fact]
        public void HeartsShowAfterTheTimerAndATappedOneFliesToTheBarAndIsSaved()
        {
            StartInKitchen();
            Collider2D heart = TestGame.Find("Kitchen/Heart0").GetComponent<Collider2D>();
            // The heart's collider stays off until the timer runs out; after 60 s it can be
            // tapped.
            Assert.False(heart.enabled);

            TestGame.Run("wait 60");
            Assert.True(heart.enabled);
            TapAt("Kitchen/Heart0");
            TestGame.Run("wait 3");

            // After the tap and a 3 s flight there are four checks. The count is 1 in memory and
            // in the file, the bar's first icon is lit, and the heart's own sprite is hidden.
            Assert.Equal(1, Save.commonData.Hearts);
            Assert.Contains("\"_hearts\":1", LightSave());
            Assert.True(DHHeartsUI.Instance.Hearts[0].enabled);
            Assert.False(heart.GetComponent<SpriteRenderer>().enabled);
        }

        [Fact]
        public void AfterTheFirstHeartsTheNextComeGenerateHeartsTimeLater()
        {
            StartInKitchen();
            // With generateHeartsTime set to 30, the collected heart's collider is off right away
            // and comes back on after another 30 s.
            ManagerSingleton<DHGeneralGameManager>.Instance.generateHeartsTime = 30f;
            TestGame.Run("wait 60");
            TapAt("Kitchen/Heart0");
            TestGame.Run("wait 3");
            Collider2D heart = TestGame.Find("Kitchen/Heart0").GetComponent<Collider2D>();
            Assert.False(heart.enabled);

            TestGame.Run("wait 30");
            Assert.True(heart.enabled);
        }

        [Fact]
        public void ATapOnTheHeartBarOpensItWhileThereAreFewerThanSevenHearts()
        {
            // With 3 hearts, fewer than seven, the bar button opens the bar itself. Its bounds
            // renderer slides to local x -showOffset (two decimals), and the gift screen stays
            // hidden.
            StartInKitchen(3);

            TapAt("GameCamera/HeartsBar/Button");
            TestGame.Run("wait 1");

            Assert.True(DHHeartsUI.Instance.IsBarOpened);
            Assert.Equal(-DHHeartsUI.Instance.showOffset, DHHeartsUI.Instance.boundsRenderer.transform.localPosition.x, 2);
            Assert.False(DHGiftSystem.Instance.IsVisible);
        }

        [Fact]
        public void WithSevenHeartsTheBarOpensTheGiftsWhereTheSecondPressTakesOneForSevenHearts()
        {
            StartInKitchen(7);

            TapAt("GameCamera/HeartsBar/Button");
            Transform screen = TestGame.Find("GiftsCanvas/GiftSystem").transform;
            // With seven hearts the same button opens the gift screen at full scale, with three
            // children.
            Assert.Equal(Vector3.one, screen.localScale);
            Assert.Equal(3, screen.childCount);

            // The bubbles stand side by side: the left one is chosen.
            TestGame.Run("tap 400 360", "wait 0.5");
            // The first tap only chooses: it finds the one active gift and remembers its type, and
            // the hearts are still 7.
            GameObject gift = Array.Find(UnityEngine.Object.FindObjectsOfType<DHGiftItem>(), g => g.gameObject.activeInHierarchy).gameObject;
            DHGiftItem.GiftType type = gift.GetComponent<DHGiftItem>().type;
            Assert.Equal(7, Save.commonData.Hearts);

            // The second press, moved to (500, 300), takes the gift. Its DHGiftItem is removed,
            // the screen shrinks to zero, and all seven hearts are spent in memory and in the
            // file.
            TestGame.Run("down 400 360", "wait 0.5", "move 500 300", "wait 2");
            Assert.Null(gift.GetComponent<DHGiftItem>());
            Assert.Equal(Vector3.zero, screen.localScale);
            Assert.Equal(0, Save.commonData.Hearts);
            Assert.Contains("\"_hearts\":0", LightSave());
            // A draggable gift is under the touch, the other kind has flown home (DHAnimate stops within 0.15 of it).
            Vector2 place = type == DHGiftItem.GiftType.Draggable ? new Vector2(36.95f, 4.17f) : new Vector2(32.5f, 2.5f);
            Assert.InRange(Vector2.Distance(place, gift.transform.position), 0f, 0.15f);
            // Lifts the touch that has been held down since "down 400 360".
            TestGame.Run("up 500 300");
        }

        [Fact]
        public void ANewDayOutsideTheStartRoomShowsTheRewardWhoseButtonGivesTheDaysHeart()
        {
            TestGame.StartHouse();
            Transform panel = TestGame.Find("GiftsCanvas/DayReward").transform;

            // With the day not yet collected, leaving the start room for the Kitchen shows the
            // reward panel at full scale after 4 s.
            TapAt("LivingRoom/NavigatorToKitchen");
            TestGame.Run("wait 4");
            Assert.Equal(Vector3.one, panel.localScale);
            TapAt("GiftsCanvas/DayReward/Collect");
            TestGame.Run("wait 2");

            Assert.Equal(1, Save.commonData.Hearts);
            Assert.Equal(Vector3.zero, panel.localScale);
            // Collecting writes currentWeekDay 1 to the local save file, not the general one.
            Assert.Contains("\"currentWeekDay\":1", File.ReadAllText(DHSaveManager.LocalPath()));
        }

        [Fact]
        public void TheSeventhDayGivesItsGiftAndAfterSevenDaysNoPanelShows()
        {
            TestGame.StartHouse();
            // Starting from week day 6, collecting activates the object with HouseScene.DayGiftId
            // and strips its DHDayGiftItem, and adds no heart.
            Save.dailyGifts.currentWeekDay = 6;
            Transform panel = TestGame.Find("GiftsCanvas/DayReward").transform;
            TapAt("LivingRoom/NavigatorToKitchen");
            TestGame.Run("wait 4");
            TapAt("GiftsCanvas/DayReward/Collect");
            TestGame.Run("wait 2");

            GameObject gift = DHIdentifier.FindFromID(HouseScene.DayGiftId);
            Assert.True(gift.activeSelf);
            Assert.Null(gift.GetComponent<DHDayGiftItem>());
            Assert.Equal(0, Save.commonData.Hearts);

            // lastYearDay 0 makes the next visit look like a new day, yet with the week used up
            // the panel stays at zero scale.
            Save.dailyGifts.lastYearDay = 0;
            TestGame.Run("key Escape", "wait 1");
            TapAt("LivingRoom/NavigatorToKitchen");
            TestGame.Run("wait 4");
            Assert.Equal(Vector3.zero, panel.localScale);
        }

        [Fact]
        public void TheInventoryLaysItsFirstObjectsIntoItsSlots()
        {
            TestGame.StartHouse();
            DHInventory inventory = TestGame.Find("Kitchen/Inventory").GetComponent<DHInventory>();

            // Each of the first three objects hangs under the matching slot, placed at the world
            // position of the slot rect's lower-left corner (rect.position).
            for (int i = 0; i < 3; i++)
            {
                RectTransform slot = (RectTransform)inventory.listContainer.GetChild(i);
                Assert.Same(slot, inventory.objects[i].transform.parent);
                Assert.Equal(slot.TransformPoint(slot.rect.position), inventory.objects[i].transform.position);
            }
            // The fourth object, with no slot of its own, stays directly under the inventory.
            Assert.Same(inventory.transform, inventory.objects[3].transform.parent);
        }

        [Fact]
        public void TheScrollableListPagesWithItsRightAndLeftArrows()
        {
            StartInKitchen();
            Transform list = TestGame.Find("Kitchen/ScrollList/RUNTIME LIST").transform;
            // Names the list items in the visible row, those within 0.1 of y 6.5, in child order.
            Func<string> shown = () =>
            {
                string names = "";
                foreach (Transform item in list)
                    if (Mathf.Abs(item.position.y - 6.5f) < 0.1f)
                        names += item.name + " ";
                return names.Trim();
            };
            Assert.Equal("ListItem4 ListItem3", shown());

            // The Right arrow pages to the other pair and the Left arrow brings the first back,
            // each given 1.5 s to slide.
            TapAt("Kitchen/ScrollList/Right");
            TestGame.Run("wait 1.5");
            Assert.Equal("ListItem2 ListItem1", shown());

            TapAt("Kitchen/ScrollList/Left");
            TestGame.Run("wait 1.5");
            Assert.Equal("ListItem4 ListItem3", shown());
        }
    }
}
