/*
 * Drives the presentation scripts through the engine's test loop and checks what is visible after
 * each step. The tooltip tests build one canvas holding a text tooltip and a resource tooltip on
 * separate layers, then send pointer events or call Show and Hide directly. The tip, video and
 * narration tests wire small views by hand, advance frames and check the view state. The dialog
 * test loads the world scene first. Frame counts are chosen to fall on one side of a delay: long
 * enough to pass it, or too short for text to finish typing.
 */
using System.Collections.Generic;
using System.Linq;
using Game.GameEvents.DialogEvent;
using Game.Tips;
using Game.World.Items.Resources;
using TMPro;
using UI;
using UI.Elements;
using UI.ToolTips;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Help and presentation: tooltips over UI items and map objects, start and event tips, the
    /// intro video, the narrated text panel and the map's dialog events.
    /// </summary>
    public class PresentationTests : EngineTest
    {
        /// <summary>The tooltip canvas with a text tooltip and, on a layer of its own, a resource one.</summary>
        private static ToolTipManager ToolTipCanvas()
        {
            // The toolTips list follows the order of the types passed in, so index 0 is the text
            // tooltip and index 1 is the resource tooltip.
            var manager = ViewSetup.Tooltips(typeof(ToolTip), typeof(ResourceOnMapToolTip));
            // Giving the resource tooltip layer 1 separates it from the text tooltip. The stacking
            // test depends on this.
            manager.toolTips[1].layerIndex = 1;
            return manager;
        }

        /// <summary>
        /// Reads the private field "contentText" by name, so renaming that field in ToolTip breaks
        /// these tests.
        /// </summary>
        private static string Content(ToolTip tip) => TestWorld.Get<TextMeshProUGUI>(tip, "contentText").text;

        [Fact]
        public void UiTooltip_ShowsAfterHoverDelay_HidesOnExit_QuickExitShowsNothing()
        {
            // Created before the pointer data, because the pointer data is built from
            // EventSystem.current.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var manager = ToolTipCanvas();
            var tip = manager.toolTips[0];
            var item = new GameObject("Gold").AddComponent<UiToolTipItem>();
            item.gameObject.AddComponent<RectTransform>();
            item.description = "Gold pays for everything";
            var pointer = new PointerEventData(EventSystem.current);

            item.OnPointerEnter(pointer);
            // The tip is still hidden after one frame and visible after three more. The hover
            // delay is therefore longer than one frame and no longer than four.
            EngineLoop.RunFrame();
            Assert.False(tip.gameObject.activeSelf);
            EngineLoop.RunFrames(3);
            Assert.True(tip.gameObject.activeSelf);
            Assert.Equal("Gold pays for everything", Content(tip));

            // Leaving the item hides the tip at once, with no frame run.
            item.OnPointerExit(pointer);
            Assert.False(tip.gameObject.activeSelf);

            // Entering and leaving in the same frame cancels the pending delay, so nothing appears
            // even after five frames.
            item.OnPointerEnter(pointer);
            item.OnPointerExit(pointer);
            EngineLoop.RunFrames(5);
            Assert.False(tip.gameObject.activeSelf);

            // A right-click item ignores hovering and shows while the button is held.
            item.uiToolTipItemDisplayOn = UiToolTipItemDisplayOn.RightClick;
            // In right-click mode, hovering for five frames is not enough to show the tip.
            item.OnPointerEnter(pointer);
            EngineLoop.RunFrames(5);
            Assert.False(tip.gameObject.activeSelf);
            // The pointer is marked as a right-button press before OnPointerDown. After the press
            // the tip shows within five frames, and OnPointerUp hides it without running a frame.
            pointer.button = PointerEventData.InputButton.Right;
            item.OnPointerDown(pointer);
            EngineLoop.RunFrames(5);
            Assert.True(tip.gameObject.activeSelf);
            item.OnPointerUp(pointer);
            Assert.False(tip.gameObject.activeSelf);
        }

        [Fact]
        public void Tooltips_SameLayerReplacesTheTop_OtherLayerStacks_HideAllClearsTheStack()
        {
            var manager = ToolTipCanvas();
            // The text tip sits on layer 0 and the resource tip on layer 1.
            var (text, resource) = (manager.toolTips[0], manager.toolTips[1]);
            var gold = TestWorld.Data<ResourceData>("Gold");
            gold.resourceName = "Gold";
            gold.description = "Shiny";

            manager.Show(Vector3.zero, "first");
            // A null resource leaves the resource tooltip hidden.
            manager.ShowResourceOnMap(Vector3.zero, null);
            Assert.False(resource.gameObject.activeSelf);
            // The camera exists only from this point, so the null-resource call above ran without
            // one.
            new GameObject("Camera").AddComponent<Camera>();
            var pile = new GameObject("Pile").AddComponent<Resource>();
            pile.resourceValue = new ResourceValue(5, gold);
            manager.ShowResourceOnMap(Vector3.zero, pile);
            // Both tips are active: a tip on a different layer stacks on top instead of replacing
            // the one below.
            Assert.True(text.gameObject.activeSelf);
            Assert.True(resource.gameObject.activeSelf);
            // The title and content come from the ResourceData's resourceName and description.
            Assert.Equal("Gold", TestWorld.Get<TextMeshProUGUI>(resource, "title").text);
            Assert.Equal("Shiny", Content(resource));

            // Hide with no argument removes only the top tip, the resource one, and leaves the
            // text tip showing.
            manager.Hide();
            Assert.False(resource.gameObject.activeSelf);
            Assert.True(text.gameObject.activeSelf);
            manager.Show(Vector3.zero, "second");
            manager.ShowResourceOnMap(Vector3.zero, pile);
            // Hide(true) clears the whole stack.
            manager.Hide(true);
            Assert.False(resource.gameObject.activeSelf);
            Assert.False(text.gameObject.activeSelf);
        }

        [Fact]
        public void Tips_StartTipsFollowOneAnother_EventTipShowsOnceWhenMarked()
        {
            var world = new TestWorld();
            var view = new GameObject("TipView").AddComponent<TipView>();
            view.title = TestWorld.Child<TextMeshProUGUI>(view.transform, "Title");
            view.message = TestWorld.Child<TextMeshProUGUI>(view.transform, "Message");
            // The view starts inactive, so the check after the first frame proves that TipsManager
            // opened it.
            view.gameObject.SetActive(false);
            var tips = new GameObject("Tips").AddComponent<TipsManager>();
            // Start tips are shown in list order: id 1 ("Welcome"), then id 2 ("Move").
            tips.startTipData = new List<TipData> { new TipData { id = 1, title = "Welcome" }, new TipData { id = 2, title = "Move" } };
            // This tip is keyed by the event name "herolevelup" in lower case and is marked
            // showOnce.
            tips.tipData = new List<TipData> { new TipData { id = 3, title = "Level", eventName = "herolevelup", showOnce = true } };
            var anna = world.HeroData("Anna");
            // With a single level threshold of 100, gaining 150 experience passes it and raises a
            // level-up.
            anna.levelTable = new[] { 100f };
            var hero = world.SpawnUnit(TestWorld.Player("Poland"), anna).hero;

            EngineLoop.RunFrame();
            Assert.True(view.gameObject.activeSelf);
            Assert.Equal("Welcome", view.title.text);
            // Closing a start tip moves to the next one and keeps the view open. Closing the last
            // one hides the view.
            view.Close();
            Assert.Equal("Move", view.title.text);
            Assert.True(view.gameObject.activeSelf);
            view.Close();
            Assert.False(view.gameObject.activeSelf);

            // The hero's level-up raises its tip (names match ignoring case), once.
            hero.AddExperience(150);
            Assert.Equal("Level", view.title.text);
            view.Close();
            // Raising the same event directly, after its tip has already been shown, leaves the
            // view closed.
            tips.RiseEvent("HeroLevelUp");
            Assert.False(view.gameObject.activeSelf);
        }

        [Fact]
        public void IntroVideo_SpaceSkipsTheVideoAndLoadsTheNextScene()
        {
            // Counts how many times the registered "Menu" scene loader runs.
            var loaded = 0;
            SceneManager.RegisterScene("Menu", () => loaded++);
            var scene = new GameObject("Video").AddComponent<VideoScene>();
            scene.videoPlayer = scene.gameObject.AddComponent<VideoPlayer>();
            // The target is created active. Thirty frames into the video it is inactive, so the
            // video scene hides it while the video plays.
            scene.target = new GameObject("Menu canvas");
            scene.sceneToLoad = "Menu";
            scene.videoPlayer.Play();

            EngineLoop.RunFrames(30);
            Assert.False(scene.target.activeSelf);
            Assert.Equal(0, loaded);
            // Space is held for one frame and released on the next. After that the video has
            // stopped and the menu scene has loaded exactly once.
            Input.SetKey(KeyCode.Space, true);
            EngineLoop.RunFrame();
            Input.SetKey(KeyCode.Space, false);
            EngineLoop.RunFrame();

            Assert.False(scene.videoPlayer.isPlaying);
            Assert.Equal(1, loaded);
        }

        [Fact]
        public void AnimatedText_TypesEachTextWithItsVoiceAndNextMovesOn()
        {
            var go = new GameObject("Narration");
            // The object stays inactive while its fields are wired, so whatever runs on activation
            // sees every field already set.
            go.SetActive(false);
            var view = go.AddComponent<AnimatedTextView>();
            view.startDelay = 0.1f;
            view.texts = new List<AnimatedTextData> { new AnimatedTextData { text = "Hello there" }, new AnimatedTextData { text = "Bye" } };
            view.textDisplay = TestWorld.Child<TextMeshProUGUI>(go.transform, "Text");
            view.nextButton = TestWorld.Child<Button>(go.transform, "Next");
            view.display = new GameObject("Display");
            view.display.SetActive(false);
            view.audioSource = go.AddComponent<AudioSource>();
            go.SetActive(true);

            // After eight frames the display is shown, the voice plays and only "He" of "Hello
            // there" has been typed, so typing is still in progress.
            EngineLoop.RunFrames(8);
            Assert.True(view.display.activeSelf);
            Assert.True(view.audioSource.isPlaying);
            Assert.Equal("He", view.textDisplay.text);

            // Next during typing moves to the second text. Within ten frames "Bye" is fully typed
            // and the audio source is no longer playing.
            view.Next();
            EngineLoop.RunFrames(10);
            Assert.Equal("Bye", view.textDisplay.text);
            Assert.False(view.audioSource.isPlaying);
            // Next on the last text leaves it in place. Close deactivates the whole object.
            view.Next();
            Assert.Equal("Bye", view.textDisplay.text);
            view.Close();
            Assert.False(go.activeSelf);
        }

        [Fact]
        public void SelfDialog_NextStopsTheAutoAdvancedMessagesTypingAndCloseEndsTheEventThatOpenedIt()
        {
            // Loads the world scene and sets up a human player, so the dialog events have a
            // running game to act in.
            LoadWorldScene();
            FlowScene.Human("Poland");
            EngineLoop.RunFrame();
            var view = ViewSetup.View<SelfDialogView>(null, false, "icon", "unitName", "dialog");
            // Sets private fields by name: letters scroll at 0.02 and the next message follows
            // after a 0.1 delay.
            TestWorld.Set(view, "scrollSpeed", 0.02f);
            TestWorld.Set(view, "nextMsgDelay", 0.1f);
            var text = TestWorld.Get<TextMeshProUGUI>(view, "dialog");
            // Each event is built on an inactive object and fireOnEnabled is set before
            // activation, so the event fires the moment the object is enabled. Every message gets
            // an empty clip list.
            SelfDialogEvent Talk(params string[] lines)
            {
                var go = new GameObject("Talk");
                go.SetActive(false);
                var talk = go.AddComponent<SelfDialogEvent>();
                talk.title = "Jan";
                talk.selfDialogEventMessages = lines.Select(x => new SelfDialogEventMessage { message = x, audioClips = new List<AudioClip>() }).ToList();
                TestWorld.Set(talk, "fireOnEnabled", true);
                go.SetActive(true);
                return talk;
            }

            SelfDialogEvent first = Talk("Hi", "Second line", "Bye");
            // The first message moves on by itself; Next while the second types starts the last,
            // and only its letters come in.
            Assert.True(RunUntil(() => text.text == "Sec", 50));
            view.Next();
            // Waits up to ten frames for three letters. Getting exactly "Bye" shows the last
            // message started from empty instead of being appended to "Sec".
            Assert.True(RunUntil(() => text.text.Length >= 3, 10));
            Assert.Equal("Bye", text.text);

            // This second event fires while the first one's dialog is still open.
            SelfDialogEvent second = Talk("Later");
            view.Close();
            // One frame passes so the destruction of the closed event takes effect. The null
            // checks below use Unity's overloaded equality for destroyed objects.
            EngineLoop.RunFrame();
            // Closing ends the event that opened the dialog; the dropped one is left alone.
            Assert.True(first == null);
            Assert.True(second != null);
            // No errors may be logged during the whole exchange.
            Assert.Equal("", Errors);
        }
    }
}
