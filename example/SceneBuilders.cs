/*
 * Builds each scene's object tree in code. It creates and parents plain GameObjects, adds
 * components, and fills each component's private serialized fields by name through
 * EngineHost.SetField. BuildManagers makes one tree of managers that is kept across scene loads.
 * RegisterScenes gives EngineHost a build callback per scene index, and each callback makes a
 * fresh root object. Shared helpers make sized nodes, buttons, fading canvas groups and digit time
 * displays, so the scene builders only add layout and values.
 */
using Seldalia.AppCommon.AutoVisibility;
using Seldalia.AppCommon.CommonDialog;
using Seldalia.AppCommon.Fade;
using Seldalia.AppCommon.MouseUI;
using Seldalia.AppCommon.Pagination;
using Seldalia.AppCommon.PurchaseCheck;
using Seldalia.AppCommon.SceneLoad;
using Seldalia.AppCommon.ScreenMode;
using Seldalia.AppCommon.UserInput;
using Seldalia.DXApp.ArtWork;
using Seldalia.DXApp.Credit;
using Seldalia.DXApp.Init;
using Seldalia.DXApp.Sample;
using Seldalia.DXApp.Soundtrack;
using Seldalia.DXApp.System;
using UnityEngine;
using UnityEngine.UI;

namespace DXApp.Player
{
    /// <summary>
    /// The engine's part: the objects that the scripts' serialized fields name, with plain values and
    /// blank sprites, for the managers and each scene.
    /// </summary>
    public static class SceneBuilders
    {
        /// <summary>
        /// Build index of the sample scene that holds the dialog tool (after the app's scenes).
        /// </summary>
        public const int SampleSceneIndex = (int)DXAppConstant.SceneId.CreditScene + 1;

        /// <summary>
        /// Name of the sample scene.
        /// </summary>
        public const string SampleSceneName = "SampleScene";

        /// <summary>
        /// The managers that live through every scene.
        /// </summary>
        public static void BuildManagers()
        {
            // The root stays inactive while components are added and filled. Under Unity's rules,
            // Awake on an inactive object's components waits until activation, so it runs at the
            // SetActive(true) below, after every field is set.
            var root = Node("Managers", null);
            root.SetActive(false);
            Add<Camera>(Node("MainCamera", root));

            // The dialog root starts inactive, so nothing shows until CommonDialogManager.Open
            // activates it.
            var dialog = Node("CommonDialog", root);
            var dialogRoot = Node("Dialog", dialog);
            dialogRoot.SetActive(false);
            // Names and values alternate. Each name must match the component's serialized field
            // name exactly, since Add passes it to SetField as a string.
            Add<CommonDialogManager>(dialog, "managerCanvas", Add<Canvas>(dialog), "dialogRoot", dialogRoot,
                "messageText", Add<Text>(Node("Message", dialogRoot)),
                "okButton", MakeButton("OkButton", dialogRoot), "cancelButton", MakeButton("CancelButton", dialogRoot),
                "dialogMasterDataLoader", Add<DialogMasterDataLoader>(dialog));

            var mouse = Node("MouseUI", root);
            var mouseGroup = Add<CanvasGroup>(mouse);
            // The mouse UI starts fully transparent.
            mouseGroup.alpha = 0;
            Add<MouseUIManager>(mouse, "managerCanvas", Add<Canvas>(mouse), "mouseUICanvasGroup", mouseGroup,
                "backToTopSceneButton", MakeButton("BackToTopButton", mouse),
                "previousPageButton", MakeButton("PreviousPageButton", mouse), "nextPageButton", MakeButton("NextPageButton", mouse));

            var input = Node("UserInput", root);
            var guide = Node("KeyGuide", input);
            var guideGroup = Add<CanvasGroup>(guide);
            // The key guide starts transparent. Its display time is three seconds.
            guideGroup.alpha = 0;
            Add<UserInputManager>(input, "managerCanvas", Add<Canvas>(input), "keyGuideImage", Add<Image>(guide),
                "keyGuideCanvasGroup", guideGroup, "keyGuideDisplayTime", 3f);

            var sceneLoad = Node("SceneLoad", root);
            Add<SceneLoadManager>(sceneLoad, "managerCanvas", Add<Canvas>(sceneLoad));
            Add<DXAppAssetPathManager>(Node("AssetPath", root));

            // DontDestroyOnLoad on the root carries the whole subtree across scene loads, which is
            // why every manager hangs under this one parent.
            Object.DontDestroyOnLoad(root);
            root.SetActive(true);
        }

        /// <summary>
        /// Registers the scenes by DXAppConstant.SceneId, and the sample scene.
        /// </summary>
        public static void RegisterScenes()
        {
            // Indexes come from SceneId, so Player's Enum.Parse of a scene name lands on the
            // matching builder. TopScene gets only an empty root with no components.
            EngineHost.RegisterScene((int)DXAppConstant.SceneId.InitScene, "InitScene", BuildInitScene);
            EngineHost.RegisterScene((int)DXAppConstant.SceneId.TopScene, "TopScene", () => Node("TopScene", null));
            EngineHost.RegisterScene((int)DXAppConstant.SceneId.ArtWorkScene, "ArtWorkScene", () => BuildPageScene<ArtWorkSceneController>("ArtWorkScene"));
            EngineHost.RegisterScene((int)DXAppConstant.SceneId.SoundtrackScene, "SoundtrackScene", BuildSoundtrackScene);
            EngineHost.RegisterScene((int)DXAppConstant.SceneId.CreditScene, "CreditScene", () => BuildPageScene<CreditSceneController>("CreditScene"));
            // The sample scene takes the number after CreditScene. It holds only a
            // SampleDialogViewer set to the confirmation-with-cancel dialog type.
            EngineHost.RegisterScene(SampleSceneIndex, SampleSceneName,
                () => Add<SampleDialogViewer>(Node(SampleSceneName, null), "sampleDialogType", CommonDialogType.ConfirmationMessageWithCancel));
        }

        private static void BuildInitScene()
        {
            var scene = Node("InitScene", null);
            // The controller and both components it references sit on the scene root itself.
            Add<InitSceneController>(scene, "sceneCanvas", Add<Canvas>(scene),
                "steamPurchaseConfirmation", Add<SteamPurchaseConfirmation>(scene), "screenModeChanger", Add<ScreenModeChanger>(scene));
        }

        /// <summary>
        /// Shared by the artwork and credit scenes. Both get the same pagination layout, and T
        /// chooses which scene controller is added.
        /// </summary>
        private static void BuildPageScene<T>(string name) where T : ABaseScene
        {
            var scene = Node(name, null);
            var pages = Node("Pagination", scene);
            var background = Add<Image>(Node("Background", pages));
            // The image starts black. backgroundDefaultColor below is a separate value, white.
            background.color = Color.black;
            var pagination = Add<PaginationController>(pages, "pageImage", Add<Image>(Node("Page", pages)), "backgroundImage", background,
                "backgroundDefaultColor", Color.white, "pageNumberText", Add<Text>(Node("PageNumber", pages)),
                "inputViewer", Add<PaginationInputViewer>(pages));
            var controller = Add<T>(scene, "sceneCanvas", Add<Canvas>(scene), "paginationController", pagination);
            // The guide fade times (0.3 s each) are set only for the artwork controller.
            if (controller is ArtWorkSceneController)
            {
                EngineHost.SetField(controller, "guideFadeInTime", 0.3f);
                EngineHost.SetField(controller, "guideFadeOutTime", 0.3f);
            }
        }

        private static void BuildSoundtrackScene()
        {
            // Parts are built in dependency order: each viewer exists before the component that
            // references it. SoundtrackController comes last but one, then the scene controller
            // that holds it.
            var scene = Node("SoundtrackScene", null);
            var canvas = Add<Canvas>(scene);

            // 背景
            var background = Node("Background", scene);
            // Only the previous image gets a CanvasGroup and a fade controller. The background
            // viewer gets a sprite count of 3 and a switch interval of 4 s.
            var next = Add<Image>(Node("NextBackground", background));
            var previousObject = Node("PreviousBackground", background);
            var previous = Add<Image>(previousObject);
            var fade = Add<UIFadeController>(previousObject, "targetCanvasGroup", Add<CanvasGroup>(previousObject));
            var backgroundViewer = Add<SoundtrackBackgroundViewer>(background, "nextImage", next, "previousImage", previous,
                "previousImageFadeController", fade, "backgroundSpriteCount", 3, "switchInterval", 4f,
                "targetBackgroundSprite", EngineHost.CreateSprite("SoundtrackBackground_0"));

            // リスト: 8 cells of 50 in a viewport of 400
            var list = Node("List", scene);
            // Alpha 1 and display time 0: the list starts visible.
            var listVisibility = Visibility(list, 1f, 0f);
            // Viewport and container are both 300×400, room for 8 cells of 50.
            var viewport = Node("Viewport", list, 300, 400);
            var container = Node("Container", viewport, 300, 400);
            var prefabs = Node("Prefabs", list);
            // The Prefabs holder is inactive, so the template cell below is never shown itself.
            // The list viewer gets that cell's SoundtrackListCellViewer as its prefab.
            prefabs.SetActive(false);
            var cell = Node("Cell", prefabs, 300, 50);
            Add<Image>(cell);
            Add<SoundtrackListCellViewer>(cell, "targetRectTransform", cell.transform,
                "soundPlayImage", Add<Image>(Node("PlayMark", cell, 20, 50)), "selectedSoundNameImage", Add<Image>(Node("SelectedName", cell, 280, 50)),
                "notSelectedSoundNameImage", Add<Image>(Node("Name", cell, 280, 50)), "uiButton", Add<Button>(cell));
            // The 20×400 scrollbar has a 160-tall handle, 40% of its sliding area.
            var scrollbarObject = Node("Scrollbar", list, 20, 400);
            Add<Image>(scrollbarObject);
            var slidingArea = Node("SlidingArea", scrollbarObject, 20, 400);
            var handle = Node("Handle", slidingArea, 20, 160);
            Add<Image>(handle);
            var scrollbar = Add<Scrollbar>(scrollbarObject);
            // handleRect is a public Scrollbar property, so it is set directly rather than through
            // SetField.
            scrollbar.handleRect = (RectTransform)handle.transform;
            var skip = Node("SkipButtons", list);
            var skipPrevious = MakeButton("SkipPreviousButton", skip);
            var skipNext = MakeButton("SkipNextButton", skip);
            var skipViewer = Add<SoundtrackSkipButtonViewer>(skip, "skipPreviousButtonRectTransform", skipPrevious.transform,
                "skipNextButtonRectTransform", skipNext.transform, "listScrollSlidableAreaRectTransform", slidingArea.transform,
                "skipPreviousButton", skipPrevious, "skipNextButton", skipNext, "listScrollbar", scrollbar);
            var closeButton = MakeButton("CloseButton", list);
            // The close component sits on the button's own object.
            var close = Add<SoundtrackListCloseButton>(closeButton.gameObject, "listCloseButton", closeButton);
            var frame = Node("Frame", scene);
            var frameViewer = Add<SoundtrackListFrameViewer>(frame, "frameButton", MakeButton("FrameButton", frame),
                "listFullFrameVisibility", Visibility(Node("FullFrame", frame), 1f, 0f),
                "listHalfFrameVisibility", Visibility(Node("HalfFrame", frame), 1f, 0f));
            // The scroll step of 50 equals one cell height, with no margin or gap between cells.
            // The current-view transform is the viewport itself.
            var listViewer = Add<SoundtrackListViewer>(list, "targetSoundtrackListCellViewerPrefab", cell.GetComponent<SoundtrackListCellViewer>(),
                "targetViewportRectTransform", viewport.transform, "targetContainerRectTransform", container.transform,
                "verticalScrollbar", scrollbar, "verticalUpScrollButton", MakeButton("ScrollUpButton", list),
                "verticalDownScrollButton", MakeButton("ScrollDownButton", list), "targetCurrentViewTransform", viewport.transform,
                "margin", 0f, "viewObjectInterval", 0f, "amountMoveInScrolling", 50f, "soundtrackListUIVisibility", listVisibility,
                "targetSoundtrackListFrameViewer", frameViewer, "closeSoundtrackListButton", close, "targetSoundtrackSkipButtonViewer", skipViewer);
            // The cursor is one cell in size (300×50) and lives in the container beside the cells.
            var cursor = Add<Image>(Node("Cursor", container, 300, 50));

            // 再生情報
            var info = Node("PlayInfo", scene);
            var playButton = MakeButton("PlayButton", info);
            var playSprite = EngineHost.CreateSprite("PlayIcon");
            // The same play sprite goes on the button now and in soundPlaySprite below, so the
            // button starts on the play icon.
            playButton.image.sprite = playSprite;
            var time = Node("PlayingTime", info);
            var timeSlider = Node("TimeSlider", time);
            // The elapsed and total times each get their own four-digit display from TimeDigits.
            var playingTime = Add<SoundtrackPlayingTimeViewer>(time, "playingSoundtrackTimeViewer", TimeDigits("Elapsed", time),
                "finishedSoundtrackTimeViewer", TimeDigits("Total", time), "playingTimeSlider", Add<Slider>(timeSlider),
                "playingTimeHandle", Add<Image>(Node("TimeHandle", timeSlider)));
            var volume = Node("Volume", info);
            var volumeSprite = EngineHost.CreateSprite("VolumeIcon");
            var volumeImage = Add<Image>(Node("VolumeIcon", volume));
            // The icon starts on volumeSprite, the same object the volume viewer gets as its
            // volume sprite.
            volumeImage.sprite = volumeSprite;
            var volumeViewer = Add<SoundtrackPlayVolumeViewer>(volume, "volumeImage", volumeImage,
                "volumeSprite", volumeSprite, "muteSprite", EngineHost.CreateSprite("MuteIcon"),
                "volumeSlider", Add<Slider>(Node("VolumeSlider", volume)), "muteButton", MakeButton("MuteButton", volume));
            var exportButton = MakeButton("ExportButton", info);
            // requiredMegaByteCapacity is passed as a uint, 100u.
            var exportViewer = Add<SoundtrackExportViewer>(exportButton.gameObject, "exportButton", exportButton, "requiredMegaByteCapacity", 100u);
            // The play info starts transparent (alpha 0), with a 3 s display time for its
            // UIAutoVisibility.
            var infoViewer = Add<SoundtrackPlayInfoViewer>(info, "soundPlayStateImage", playButton.image,
                "soundPlayNameImage", Add<Image>(Node("Title", info)), "soundPlayStateButton", playButton,
                "soundPlaySprite", playSprite, "soundStopSprite", EngineHost.CreateSprite("StopIcon"), "soundtrackExportButton", exportButton,
                "targetSoundtrackPlayingTimeViewer", playingTime, "targetSoundtrackPlayVolumeViewer", volumeViewer,
                "soundInfoVisibility", Visibility(info, 0f, 3f));

            var audioObject = Node("Audio", scene);
            var playViewer = Add<SoundtrackPlayViewer>(audioObject, "targetAudioSource", Add<AudioSource>(audioObject),
                "targetSoundtrackPlayInfoViewer", infoViewer, "previousSoundtrackPlayableTime", 1f, "soundChangeVolume", 8);
            var inputViewer = Add<SoundtrackListInputViewer>(Node("Input", scene), "cursorImage", cursor);
            var limit = Add<Image>(Node("MouseInputLimit", scene));

            var controllerObject = Node("Controller", scene);
            // The controller gets every viewer built above, plus its own master data loader on the
            // same object. Both fade times are 0.3 s.
            var controller = Add<SoundtrackController>(controllerObject, "targetSoundBackgroundViewer", backgroundViewer,
                "targetSoundMasterDataLoader", Add<SoundInfoMasterDataLoader>(controllerObject), "targetSoundtrackListViewer", listViewer,
                "targetSoundtrackPlayViewer", playViewer, "targetSoundtrackListInputViewer", inputViewer,
                "targetSoundtrackExportViewer", exportViewer, "mouseInputLimitImage", limit,
                "userInputGuideListViewFadeTime", 0.3f, "mouseUIFadeTime", 0.3f);
            Add<SoundtrackSceneController>(scene, "sceneCanvas", canvas, "soundtrackController", controller);
        }

        /// <summary>
        /// A time display of four digit cells (minutes tens and ones, seconds tens and ones).
        /// </summary>
        private static SoundtrackTimeViewer TimeDigits(string name, GameObject parent)
        {
            // Ten sprites, where index i is the one named Digit_i. All four cells of one display
            // share this array. Each call makes a fresh set, so the elapsed and total displays
            // hold 20 sprites between them.
            var digits = new Sprite[10];
            for (int i = 0; i < digits.Length; i++)
            {
                digits[i] = EngineHost.CreateSprite("Digit_" + i);
            }
            var display = Node(name, parent);
            var cells = new SoundtrackTimeCellViewer[4];
            for (int i = 0; i < cells.Length; i++)
            {
                // Cell names come from the display name, e.g. ElapsedDigit0 to ElapsedDigit3.
                var digit = Node(name + "Digit" + i, display);
                cells[i] = Add<SoundtrackTimeCellViewer>(digit, "timeImage", Add<Image>(digit), "timeCountSprites", digits);
            }
            // cells[0] to cells[3] go in order to minute tens, minute ones, second tens and second
            // ones.
            return Add<SoundtrackTimeViewer>(display, "doubleDigitMinute", cells[0], "singleDigitMinute", cells[1],
                "doubleDigitSecond", cells[2], "singleDigitSecond", cells[3]);
        }

        private static UIAutoVisibility Visibility(GameObject target, float alpha, float displayTime)
        {
            // The starting alpha decides whether the target begins visible. Fades take 0.2 s each
            // way, and displayTime is how long ShowHideAutomatically holds it.
            var group = Add<CanvasGroup>(target);
            group.alpha = alpha;
            return Add<UIAutoVisibility>(target, "targetCanvasGroup", group, "fadeInTime", 0.2f, "fadeOutTime", 0.2f, "displayTime", displayTime);
        }

        private static Button MakeButton(string name, GameObject parent)
        {
            var button = Node(name, parent);
            // Each button gets an Image on the same object, added before the Button.
            Add<Image>(button);
            return Add<Button>(button);
        }

        private static GameObject Node(string name, GameObject parent, float width = 100, float height = 100)
        {
            // Default size is 100×100. SetParent with worldPositionStays false keeps the node's
            // local values instead of adjusting them to hold its world position. A null parent
            // leaves the node a scene root.
            var node = new GameObject(name);
            if (parent != null)
            {
                node.transform.SetParent(parent.transform, false);
            }
            ((RectTransform)node.transform).sizeDelta = new Vector2(width, height);
            return node;
        }

        /// <summary>
        /// Adds a component and sets its serialized fields by name, as the engine's serializer would.
        /// </summary>
        private static T Add<T>(GameObject target, params object[] fields) where T : Component
        {
            var component = target.AddComponent<T>();
            // fields must hold an even number of items, each a string name followed by its value,
            // e.g. ("fadeInTime", 0.2f).
            for (int i = 0; i < fields.Length; i += 2)
            {
                EngineHost.SetField(component, (string)fields[i], fields[i + 1]);
            }
            return component;
        }
    }
}
