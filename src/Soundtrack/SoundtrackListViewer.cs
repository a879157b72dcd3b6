/*
 * Shows a scrolling list of soundtrack titles with a fixed pool of cell objects that are reused as
 * the list scrolls, so only one viewport's worth of cells exists however many songs the master
 * data holds. Init sizes the content, builds the pool and hooks the scrollbar. Scroll buttons,
 * cursor moves, skips and index jumps change the offset through UpdateScrollValue, which writes
 * the scrollbar value. Dragging changes that value directly. Its change event runs
 * UpdateSoundtrackList, which snaps the offset, moves the container and recycles cells. The
 * selected song index lives in the shared runtime data singleton; skips and cursor corrections
 * report a new selection through the callback passed to Init. Init must run before the list
 * methods, since they read the master data and the cell pool it creates, and Terminate removes the
 * gamepad-switch handler that Start registers.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using Seldalia.AppCommon.System;
using Seldalia.AppCommon.AutoVisibility;
using Seldalia.AppCommon.UserInput;
using Seldalia.AppCommon.RuntimeDevice;
using Seldalia.DXApp.RuntimeData;

namespace Seldalia.DXApp.Soundtrack
{
    /// <summary>
    /// サウンドトラックリストビューの操作を担うクラス
    /// </summary>
    public class SoundtrackListViewer : MonoBehaviour
    {
        [SerializeField]
        private SoundtrackListCellViewer targetSoundtrackListCellViewerPrefab = default;
        [SerializeField]
        private RectTransform targetViewportRectTransform = default;
        [SerializeField]
        private RectTransform targetContainerRectTransform = default;
        [SerializeField]
        private Scrollbar verticalScrollbar = default;
        [SerializeField]
        private Button verticalUpScrollButton = default;
        [SerializeField]
        private Button verticalDownScrollButton = default;
        [SerializeField]
        private Transform targetCurrentViewTransform = default;
        /// <summary>
        /// Padding above the first cell and below the last one; it counts twice in the content
        /// height and once in every cell's offset.
        /// </summary>
        [SerializeField]
        private float margin = default;
        /// <summary>
        /// Gap after each cell; cell height plus this value is the row pitch used by all position
        /// and row-index arithmetic below.
        /// </summary>
        [SerializeField]
        private float viewObjectInterval = default;
        /// <summary>
        /// Snapping step for the scroll offset: TryUpdateCurrentScrollValue only moves the offset
        /// in whole multiples of this amount, and the up/down buttons and cursor moves scroll by
        /// exactly one step.
        /// </summary>
        [SerializeField]
        private float amountMoveInScrolling = 0.0f;
        [SerializeField]
        private UIAutoVisibility soundtrackListUIVisibility = default;
        [SerializeField]
        private SoundtrackListFrameViewer targetSoundtrackListFrameViewer = default;
        [SerializeField]
        private SoundtrackListCloseButton closeSoundtrackListButton = default;
        [SerializeField]
        private SoundtrackSkipButtonViewer targetSoundtrackSkipButtonViewer = default;

        /// <summary>
        /// Number of songs the skip buttons move the top of the list by.
        /// </summary>
        private const int SkipSoundtrackCount = 10;
        /// <summary>
        /// Fade duration of the list panel, also used as the delay before the frame image closes
        /// when CloseSoundtrackList is asked to wait.
        /// </summary>
        private const float FadeTime = 0.2f;

        private SoundInfoMasterData TargetMasterData { get; set; } = default;
        /// <summary>
        /// Fixed pool used as a ring buffer: TopViewObjectIndex and BottomViewObjectIndex point at
        /// the slots showing the top and bottom pooled rows, and they move as cells are recycled.
        /// </summary>
        private SoundtrackListCellViewer[] TargetSoundtrackListCellViewers { get; set; } = default;

        /// <summary>
        /// ビューポート内_x_番目にある曲情報のインデックス
        /// </summary>
        public int TopViewSoundtrackIndex { get; private set; } = default;
        /// <summary>
        /// サウンドトラックリストのビューの表示できる最大数
        /// </summary>
        public int MaxVisibleViewCount { get; private set; } = default;
        /// <summary>
        /// TargetSoundInfoArrayにおける、ビューポート内_x_番目にある曲情報のインデックス
        /// </summary>
        private int TopViewObjectIndex { get; set; } = default;
        /// <summary>
        /// TargetSoundInfoArrayにおける、ビューポート内_y_番目にある曲情報のインデックス
        /// </summary>
        private int BottomViewObjectIndex { get; set; } = default;
        // 再生中の情報
        private int SoundPlayingIndex { get; set; } = -1;
        // 前の選択した曲情報
        private int PreSelectSoundNameIndex { get; set; } = default;
        // 現在までスクロールした値
        private float CurrentScrollValue { get; set; } = default;
        /// <summary>
        /// Content height minus viewport height; CurrentScrollValue is kept between 0 and this
        /// value.
        /// </summary>
        private float MaxScrollValue { get; set; } = default;

        /// <summary>
        /// Callbacks supplied by Init; SelectListCellViewAction takes a song index and is how skips
        /// and gamepad cursor corrections change the selection.
        /// </summary>
        private Action ClickListCellViewAction { get; set; } = default;
        private Action<int> SelectListCellViewAction { get; set; } = default;
        private Action<bool> ChangeActiveCursorUI { get; set; } = default;
        /// <summary>
        /// Atlas in which each cell's selected and unselected title sprites are looked up by name.
        /// </summary>
        private SpriteAtlas SoundtrackUISpriteAtlas { get; set; } = default;

        /// <summary>
        /// 初期化を実行する
        /// </summary>
        /// <param name="masterData">曲情報データ</param>
        /// <param name="clickViewAction">サウンドトラックリストビューをクリックした際に実行するアクション</param>
        /// <param name="changeActiveCursorUI">カーソルUIのアクティブを変更する事を行うアクション</param>
        public void Init(
            SoundInfoMasterData masterData,
            Action clickViewAction,
            Action<int> selectViewAction,
            Action<bool> changeActiveCursorUI,
            SpriteAtlas soundtrackUISpriteAtlas)
        {
            // The callbacks and atlas are stored first because GenerateViewObjects hands them to
            // every new cell.
            TargetMasterData = masterData;
            ClickListCellViewAction = clickViewAction;
            SelectListCellViewAction = selectViewAction;
            ChangeActiveCursorUI = changeActiveCursorUI;
            SoundtrackUISpriteAtlas = soundtrackUISpriteAtlas;
            SetContentSize();
            GenerateViewObjects();
            // Subscribed only after the pool exists, because UpdateSoundtrackList walks the cell
            // array; the value reset in SetContentSize therefore triggers no list update.
            verticalScrollbar.onValueChanged.AddListener(x => UpdateSoundtrackList(x));

            // 表示されているトップインデックスを取得し設定、ゲームパッドのカーソルを調整する必要がある
            if (SingletonMonoBehaviour<UserInputManager>.Instance.IsUsingGamepad)
                ScrollTargetSoundtrackIndex(Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex - 1);
            else
                ScrollTargetSoundtrackIndex(Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex);
        }

        /// <summary>
        /// Wires the scroll buttons, fade timing and open/close buttons, and registers the
        /// gamepad-switch handler that Terminate removes.
        /// </summary>
        private void Start()
        {
            // スクロールの上・下ボタンの処理を追加
            InitVerticalScrollButton();

            // フレームの開閉の処理の追加
            soundtrackListUIVisibility.SetFadeInTime(FadeTime);
            soundtrackListUIVisibility.SetFadeOutTime(FadeTime);
            soundtrackListUIVisibility.IsBlocksRaycastsAutomatically = true;
            targetSoundtrackListFrameViewer.SetFrameButtonAction(() => OpenSoundtrackList());
            closeSoundtrackListButton.SetCloseButtonAction(() => CloseSoundtrackList(true));

            // ゲームパッド切り替え時に発生するイベントにカーソル調整を追加
            SingletonMonoBehaviour<UserInputManager>.Instance.AddSwitchedGamepadEvent(CorrectCurrentSoundtrackIndex);
        }

        /// <summary>
        /// Removes the handler Start registered with the input manager singleton; call it before
        /// this viewer goes away.
        /// </summary>
        public void Terminate()
        {
            SingletonMonoBehaviour<UserInputManager>.Instance.RemoveSwitchedGamepadEvent(CorrectCurrentSoundtrackIndex);
        }

        /// <summary>
        /// Moves the selection down one song and scrolls only once it reaches the last pooled row.
        /// Example: with five cells and top row 0, selecting songs 1 to 3 does not scroll, while
        /// selecting song 4 scrolls down one step.
        /// </summary>
        public void SelectNextSoundtrackView()
        {
            // 表示されていない時は処理を行わない
            if (!soundtrackListUIVisibility.IsShowing)
                return;

            Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex++;

            // スクロールをしていないので見えているサウンドトラック情報のインデックスにしない
            if (Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex < TopViewSoundtrackIndex + TargetSoundtrackListCellViewers.Length - 1)
                return;

            // Stepping past the last song wraps the selection to song 0.
            if (Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex >= TargetMasterData.TargetSoundInfoArray.Length)
            {
                // サウンドトラックの情報が最大に到達した時、最初の情報に戻す
                Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex = 0;
                // Scrolling up by the whole range is clamped to offset 0, the top of the list.
                UpdateScrollValue(MaxScrollValue);
                return;
            }

            // A negative value moves the list down by one snapping step.
            UpdateScrollValue(-amountMoveInScrolling);
        }

        /// <summary>
        /// Mirror of SelectNextSoundtrackView: moves the selection up, scrolls one step up only
        /// when the selection reaches the top row, and wraps from the first song to the last.
        /// </summary>
        public void SelectPreviousSoundtrackView()
        {
            // 表示されていない時は処理を行わない
            if (!soundtrackListUIVisibility.IsShowing)
                return;

            Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex--;

            // スクロールをしていないので見えているサウンドトラック情報のインデックスにしない
            if (Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex > TopViewSoundtrackIndex)
                return;

            if (Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex < 0)
            {
                // サウンドトラックの情報が最小に到達した時、最後の情報に戻す
                Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex = TargetMasterData.TargetSoundInfoArray.Length - 1;
                // A negative full range is clamped to MaxScrollValue, the bottom of the list.
                UpdateScrollValue(-MaxScrollValue);
                return;
            }

            UpdateScrollValue(amountMoveInScrolling);
        }

        /// <summary>
        /// ビューの合計領域を設定する
        /// </summary>
        private void SetContentSize()
        {
            // Example: margin 20, cell height 90, interval 10 and 30 songs give a content height
            // of 40 + 2700 + 300 = 3040; with a 600-high viewport MaxScrollValue is 2440 and the
            // scrollbar handle size is 600 / 3040.
            float marginSum = margin * 2;

            int objectCount = TargetMasterData.TargetSoundInfoArray.Length;

            float objectHeight = targetSoundtrackListCellViewerPrefab.Height * objectCount;
            float objectIntervalSum = viewObjectInterval * objectCount;

            // 総量 - ビューポート画面のサイズ = スクロールできる最大値
            float contentHeight = marginSum + objectHeight + objectIntervalSum;
            targetContainerRectTransform.sizeDelta = new Vector2(targetContainerRectTransform.sizeDelta.x, contentHeight);
            MaxScrollValue = contentHeight - targetViewportRectTransform.rect.height;

            // ビューポート領域 / 全体の領域 = スライダーのサイズとする（設定しないとスクロールが出来ない時がある）
            verticalScrollbar.size = targetViewportRectTransform.rect.height / contentHeight;
            verticalScrollbar.value = 0.0f;

            // Binds the skip buttons to this viewer's skip methods, so they are live as soon as
            // Init has run.
            targetSoundtrackSkipButtonViewer.Init(SkipPreviousSoundtrack, SkipNextSoundtrack);
        }

        /// <summary>
        /// ビューオブジェクトを生成し、初期化する
        /// </summary>
        private void GenerateViewObjects()
        {
            // Whole rows that fit in the viewport, capped by the song count so a short list gets
            // exactly one cell per song. Example: a 600-high viewport with a row pitch of 100
            // gives 6 cells.
            MaxVisibleViewCount = (int)(targetViewportRectTransform.rect.height / (targetSoundtrackListCellViewerPrefab.Height + viewObjectInterval));
            MaxVisibleViewCount = Mathf.Min(MaxVisibleViewCount, TargetMasterData.TargetSoundInfoArray.Length);

            TargetSoundtrackListCellViewers = new SoundtrackListCellViewer[MaxVisibleViewCount];
            for (int i = 0; i < MaxVisibleViewCount; i++)
            {
                // Each cell starts on song i at that song's content position; later scrolling
                // gives these same objects new songs and positions instead of creating more.
                TargetSoundtrackListCellViewers[i] = Instantiate(targetSoundtrackListCellViewerPrefab, targetContainerRectTransform.transform);
                TargetSoundtrackListCellViewers[i].SetSoundInfo(
                    i,
                    SoundtrackUISpriteAtlas.GetSprite(TargetMasterData.TargetSoundInfoArray[i].SelectingSoundTitleSpriteName),
                    SoundtrackUISpriteAtlas.GetSprite(TargetMasterData.TargetSoundInfoArray[i].NotSelectedSoundTitleSpriteName));
                TargetSoundtrackListCellViewers[i].SetPosition(GetViewObjectPosition(i));
                TargetSoundtrackListCellViewers[i].SetClickEvent(ClickListCellViewAction);
                TargetSoundtrackListCellViewers[i].SetSelectEvent(SelectListCellViewAction);
            }

            // The pool starts in order, with slot 0 on the top row and the last slot on the bottom
            // row.
            TopViewSoundtrackIndex = 0;
            TopViewObjectIndex = 0;
            BottomViewObjectIndex = TargetSoundtrackListCellViewers.Length - 1;
        }

        /// <summary>
        /// Clears the play marker on the cell of the previously playing song, if that song is
        /// pooled, before recording the new index; UpdatePlayingCursorUI then marks the new one.
        /// </summary>
        public void UpdateSoundPlayViewObject(int soundPlayIndex)
        {
            TargetSoundtrackListCellViewers.FirstOrDefault(viewer => viewer.SoundIndex == SoundPlayingIndex)?.SetActiveSoundPlayImage(isActive: false);
            SoundPlayingIndex = soundPlayIndex;

            UpdatePlayingCursorUI();
        }

        public RectTransform GetCurrentViewObjectRectTransform()
        {
            // Returns null when the selected song is not on any pooled cell.
            return TargetSoundtrackListCellViewers.FirstOrDefault(viewer => viewer.SoundIndex == Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex)?.TargetPlayImageRectTransform;
        }

        /// <summary>
        /// サウンドトラックの名前として先頭をつける画像を更新する
        /// </summary>
        public void UpdateSelectedImage()
        {
            TargetSoundtrackListCellViewers.FirstOrDefault(viewer => viewer.SoundIndex == PreSelectSoundNameIndex)?.SetActiveSoundNameImage(isActive: false);
            // This lookup result is used without a null check, so the selected song must be on a
            // pooled cell when this runs.
            TargetSoundtrackListCellViewers.FirstOrDefault(viewer => viewer.SoundIndex == Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex).SetActiveSoundNameImage(isActive: true);
            PreSelectSoundNameIndex = Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex;
        }

        /// <summary>
        /// Positive values move the list toward the top and negative values toward the bottom, in
        /// whole snapping steps. Writing the scrollbar value raises its change event when the value
        /// differs, and that handler, UpdateSoundtrackList, moves the container and recycles cells.
        /// </summary>
        public void UpdateScrollValue(float value)
        {
            if (!TryUpdateCurrentScrollValue(value))
                return;

            // The offset becomes a 0 to 1 rate for the scrollbar; UpdateSoundtrackList multiplies
            // it back by MaxScrollValue.
            verticalScrollbar.value = CurrentScrollValue / MaxScrollValue;
        }

        /// <summary>
        /// サウンドトラックリストの情報を更新する
        /// </summary>
        /// <param name="scrollRate">スライドバーの数値</param>
        private void UpdateSoundtrackList(float scrollRate)
        {
            // Turns the scrollbar rate back into an offset in content units.
            float scrollValue = MaxScrollValue * scrollRate;

            // 整数値の違いを比較し、違う場合は、始点と終点の値の違いを足す
            if (Mathf.RoundToInt(CurrentScrollValue) != Mathf.RoundToInt(scrollValue))
            {
                // After UpdateScrollValue the two offsets already agree and this block is skipped.
                // When the user drags the bar, the difference is applied so the offset lands on
                // the nearest step. Example: with step 10 and current offset 0, a drag to 47 gives
                // a difference of -47, rounded to -50, so the offset becomes 50.
                float diffValue = CurrentScrollValue - scrollValue;
                // A drag of less than half a step leaves the list unchanged and skips the rest of
                // the update.
                if (!TryUpdateCurrentScrollValue(diffValue))
                    return;
            }

            // ビューのポジションを更新し、アクティブビューを更新する
            targetContainerRectTransform.localPosition = new Vector2(targetContainerRectTransform.localPosition.x, CurrentScrollValue);
            // Cells sit at negative y, so raising the container by the offset brings lower rows
            // into view; the pool is then refilled for the new top row.
            UpdateViewObjects();

            // スクロールの上・下ボタンの処理を追加
            verticalUpScrollButton.interactable = !(CurrentScrollValue == 0.0f);
            // Exact float comparisons hold because TryUpdateCurrentScrollValue sets the offset to
            // exactly 0 or MaxScrollValue near either end.
            verticalDownScrollButton.interactable = !(CurrentScrollValue == MaxScrollValue);

            // カーソルUIを配置するビューを検索する
            var cellViewer = TargetSoundtrackListCellViewers.FirstOrDefault(viewer => viewer.SoundIndex == Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex);
            // The cursor UI is hidden whenever the selected song has scrolled out of the pool.
            ChangeActiveCursorUI(cellViewer != null);
            cellViewer?.SetActiveSoundNameImage(isActive: true);

            // 再生中のUIの表示を切り替える
            UpdatePlayingCursorUI();
        }

        /// <summary>
        /// スクロールした数値を更新する
        /// </summary>
        /// <param name="updateScrollValue">更新する値</param>
        /// <returns>
        /// スクロールした数値を更新できた： true
        /// スクロールした数値を更新できない：false
        /// </returns>
        private bool TryUpdateCurrentScrollValue(float updateScrollValue)
        {
            // 更新できる回数
            float trySetCount = updateScrollValue / amountMoveInScrolling;
            // 更新できる値
            float setValue = amountMoveInScrolling * Mathf.RoundToInt(trySetCount);

            // Rounds the request to a whole number of steps and reports false when that number is
            // zero. Example: with step 10, a request of 4 gives 0.4, which rounds to 0, so nothing
            // moves; a request of 26 moves the offset by 30.
            if (Math.Abs(setValue) < amountMoveInScrolling)
                return false;

            // Subtracting means positive requests lower the offset, scrolling toward the top.
            CurrentScrollValue -= setValue;
            CurrentScrollValue = Mathf.Clamp(CurrentScrollValue, 0, MaxScrollValue);

            // 現在の値の数値の差が設定した数値未満の時、端の値にする
            if (CurrentScrollValue < amountMoveInScrolling)
            {
                // An offset below one step, such as 4 with step 10, snaps to the top.
                CurrentScrollValue = 0.0f;
            }
            else if (CurrentScrollValue > Mathf.FloorToInt(MaxScrollValue - amountMoveInScrolling))
            {
                // Example: with step 10 and MaxScrollValue 235, an offset of 230 exceeds
                // floor(225) and is set to 235, so the last rows stay reachable when the range is
                // not a multiple of the step.
                CurrentScrollValue = MaxScrollValue;
            }

            return true;
        }

        /// <summary>
        /// ビューオブジェクトを更新する
        /// </summary>
        private void UpdateViewObjects()
        {
            // Row under the top edge, rounded to the nearest row and never negative. Example:
            // margin 20, pitch 100 and offset 280 give 260 / 100 = 2.6, so row 3.
            int topSoundtrackIndex = Mathf.RoundToInt((CurrentScrollValue - margin) / (targetSoundtrackListCellViewerPrefab.Height + viewObjectInterval));
            topSoundtrackIndex = Mathf.Max(topSoundtrackIndex, 0);
            // If the top row is unchanged, no cell needs new content.
            if (topSoundtrackIndex == TopViewSoundtrackIndex)
                return;

            // 更新前より小さい時
            if (topSoundtrackIndex < TopViewSoundtrackIndex)
            {
                ScrollUpViewObject(topSoundtrackIndex);
            }
            else
            {
                ScrollDownViewObject(topSoundtrackIndex);
            }

            // Recorded only after recycling, because both recycling methods read the old top row
            // to work out which songs to load.
            TopViewSoundtrackIndex = topSoundtrackIndex;
        }

        /// <summary>
        /// 指定したサウンドトラックインデックスが先頭に表示されるように、リストを移動する
        /// </summary>
        /// <param name="targetSoundtrackIndex">指定したサウンドトラックインデックス</param>
        public void ScrollTargetSoundtrackIndex(int targetSoundtrackIndex)
        {
            // Negative indexes are ignored; Init's gamepad path relies on this when song 0 is
            // selected and it asks for row -1.
            if (targetSoundtrackIndex < 0)
                return;

            // The target offset is the song's cell position without its minus sign. Passing
            // current minus target makes the new offset equal the target, rounded to a step when
            // the current offset is on a step. Example: current 0, margin 20, pitch 100 and index
            // 3 give a target of 320, a request of -320 and a new offset of 320.
            float setScrollValue = (targetSoundtrackIndex * (targetSoundtrackListCellViewerPrefab.Height + viewObjectInterval)) + margin;
            UpdateScrollValue(CurrentScrollValue - setScrollValue);
        }

        /// <summary>
        /// サウンドトラックリストビューを上にスクロールしていくビューの更新する
        /// </summary>
        private void ScrollUpViewObject(int topSoundtrackIndex)
        {
            // For each row moved up, the slot on the bottom row is reused for the song entering
            // above the top, and both ring pointers step back with wrap-around.
            int diffViewCount = TopViewSoundtrackIndex - topSoundtrackIndex;
            for (int i = 1; i <= diffViewCount; i++)
            {
                // プレイヤーが上に移動した時
                int topSoundIndex = TopViewSoundtrackIndex - i;
                // Same bound as ScrollDownViewObject: a down step to top row t advanced the ring
                // only when t is at most the song count minus the pool size, so an up step rewinds
                // the ring only for those same rows, keeping slots and songs aligned near the end
                // of the list.
                if (topSoundIndex < TargetMasterData.TargetSoundInfoArray.Length - TargetSoundtrackListCellViewers.Length)
                {
                    TargetSoundtrackListCellViewers[BottomViewObjectIndex].SetSoundInfo(
                        topSoundIndex,
                        SoundtrackUISpriteAtlas.GetSprite(TargetMasterData.TargetSoundInfoArray[topSoundIndex].SelectingSoundTitleSpriteName),
                        SoundtrackUISpriteAtlas.GetSprite(TargetMasterData.TargetSoundInfoArray[topSoundIndex].NotSelectedSoundTitleSpriteName));
                    TargetSoundtrackListCellViewers[BottomViewObjectIndex].SetPosition(GetViewObjectPosition(topSoundIndex));

                    TopViewObjectIndex--;
                    if (TopViewObjectIndex < 0)
                    {
                        TopViewObjectIndex = TargetSoundtrackListCellViewers.Length - 1;
                    }

                    BottomViewObjectIndex--;
                    if (BottomViewObjectIndex < 0)
                    {
                        BottomViewObjectIndex = TargetSoundtrackListCellViewers.Length - 1;
                    }
                }
            }
        }

        /// <summary>
        /// サウンドトラックリストビューを下にスクロールしていった時のビューを更新する
        /// </summary>
        private void ScrollDownViewObject(int topSoundtrackIndex)
        {
            // For each row moved down, the slot that left the top is reused for the song just
            // below the bottom row.
            int diffViewCount = topSoundtrackIndex - TopViewSoundtrackIndex;
            for (int i = 1; i <= diffViewCount; i++)
            {
                // プレイヤーが下に移動した時
                int topSoundIndex = (TopViewSoundtrackIndex + TargetSoundtrackListCellViewers.Length - 1) + i;
                // Past the last song no slot is reused and the ring stays where it is, so the
                // final rows keep their cells.
                if (topSoundIndex < TargetMasterData.TargetSoundInfoArray.Length)
                {
                    TargetSoundtrackListCellViewers[TopViewObjectIndex].SetSoundInfo(
                        topSoundIndex,
                        SoundtrackUISpriteAtlas.GetSprite(TargetMasterData.TargetSoundInfoArray[topSoundIndex].SelectingSoundTitleSpriteName),
                        SoundtrackUISpriteAtlas.GetSprite(TargetMasterData.TargetSoundInfoArray[topSoundIndex].NotSelectedSoundTitleSpriteName));
                    TargetSoundtrackListCellViewers[TopViewObjectIndex].SetPosition(GetViewObjectPosition(topSoundIndex));

                    // listのサイズを超えてしまう時、inedxを0にする
                    TopViewObjectIndex = (TopViewObjectIndex + 1) % TargetSoundtrackListCellViewers.Length;
                    BottomViewObjectIndex = (BottomViewObjectIndex + 1) % TargetSoundtrackListCellViewers.Length;
                }
            }
        }

        /// <summary>
        /// サウンドトラックリストビューの位置を取得する
        /// </summary>
        /// <param name="soundtrackIndex">サウンドトラックリストビューのインデックス</param>
        /// <returns>位置</returns>
        private Vector2 GetViewObjectPosition(int soundtrackIndex)
        {
            // Example: margin 20, pitch 100 and index 3 give y = -320, so cells are laid out
            // downward from the container's origin.
            return new Vector2(0.0f, -(margin + ((targetSoundtrackListCellViewerPrefab.Height + viewObjectInterval) * soundtrackIndex)));
        }

        public void OpenSoundtrackList()
        {
            Debug.Log("サウンドトラックを開きます");
            soundtrackListUIVisibility.Show();
            targetSoundtrackListFrameViewer.OpenFrameImage();
        }

        /// <summary>
        /// With isWait, the frame image closes after FadeTime; otherwise it closes at once.
        /// </summary>
        public void CloseSoundtrackList(bool isWait)
        {
            Debug.Log("サウンドトラックを閉じます");
            soundtrackListUIVisibility.Hide();
            // アニメーションが終了してから非表示にしたい（音のタイミングを合わせるため）
            if (isWait)
                targetSoundtrackListFrameViewer.CloseFrameImage(FadeTime);
            else
                targetSoundtrackListFrameViewer.CloseFrameImage();

        }

        /// <summary>
        /// This toggle closes the list without waiting for the fade.
        /// </summary>
        public void SwitchSoundtrackVisibility()
        {
            if (soundtrackListUIVisibility.IsShowing)
            {
                CloseSoundtrackList(false);
            }
            else
            {
                OpenSoundtrackList();
            }
        }

        public bool IsShowingSoundtrackList()
        {
            return soundtrackListUIVisibility.IsShowing;
        }

        /// <summary>
        /// 表示できるリストの一番上にあるサウンドトラック情報を取得する
        /// </summary>
        public int GetShowingTopSoundtrackIndex()
        {
            // Compares the top pooled row's position with the offset minus one cell height; when
            // the row is at or above that line, the next song is reported instead. Example: margin
            // 20, pitch 100, height 90, top row 2 at 220 and offset 310 give 220 <= 220, so 3 is
            // returned.
            float viewObjectPositionY = Mathf.Abs(GetViewObjectPosition(TopViewSoundtrackIndex).y);
            float contentTopPosY = CurrentScrollValue - targetSoundtrackListCellViewerPrefab.Height;
            Debug.LogFormat("viewPosY:{0} contentTopPosY:{1}", viewObjectPositionY, contentTopPosY);
            // 上に１つ分のオブジェクトが見切れているなら
            if (viewObjectPositionY <= contentTopPosY)
            {
                return TopViewSoundtrackIndex + 1;
            }

            return TopViewSoundtrackIndex;
        }

        public void SkipPreviousSoundtrack()
        {
            SkipSoundtrack(-SkipSoundtrackCount);
        }

        public void SkipNextSoundtrack()
        {
            SkipSoundtrack(SkipSoundtrackCount);
        }

        /// <summary>
        /// サウンドトラックリストをスキップさせる
        /// </summary>
        private void SkipSoundtrack(int skipCount)
        {
            // Skips only act while the list is visible.
            if (!soundtrackListUIVisibility.IsShowing)
                return;

            // スキップ前の情報を保持
            int preSelectedSoundtrackIndex = Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex;
            int preShowingTopIndex = GetShowingTopSoundtrackIndex();
            Debug.LogFormat("スキップ前：TOPINDEX {0}", preShowingTopIndex);

            // スキップ先のインデックスを取得、移動する
            int skipTopIndex = preShowingTopIndex + skipCount;

            // 移動できるインデックスに丸める
            skipTopIndex = Mathf.Clamp(skipTopIndex, 0, GetMaxTopSoundtrackIndex());

            // 移動先が同じなら
            if (skipTopIndex == preShowingTopIndex)
            {
                // Already at the limit: nothing scrolls and the selection is unchanged.
                return;
            }

            // Only the list moves here; the selection has not changed yet.
            ScrollTargetSoundtrackIndex(skipTopIndex);

            // リストの上から何番目のオブジェクトを選択しているか
            int topIndexFromSelectedIndex;
            // Keeps the cursor on the same visible row after the jump. Example: with top 4 and
            // song 6 selected the cursor is on row 2, so after a skip to top 14 song 16 is
            // selected.
            if (preSelectedSoundtrackIndex <= 0)
            {
                // 最初のサウンドトラックを選択しているなら2番目
                topIndexFromSelectedIndex = 1;
            }
            else if(preSelectedSoundtrackIndex >= TargetMasterData.TargetSoundInfoArray.Length-1)
            {
                // 最後のサウンドトラックを選択しているならビュー表示数-2
                topIndexFromSelectedIndex = MaxVisibleViewCount - 2;
            }
            else
            {
                // それ以外は同じ
                topIndexFromSelectedIndex = Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex - preShowingTopIndex;
            }

            // 移動後のカーソル位置を指定
            int afterShowingTopIndex = GetShowingTopSoundtrackIndex();
            Debug.LogFormat("スキップ後：TOPINDEX {0}\nカーソル 上から{1}番目", afterShowingTopIndex, topIndexFromSelectedIndex);
            // The callback applies the new selection; this class does not write the index itself.
            SelectListCellViewAction(afterShowingTopIndex + topIndexFromSelectedIndex);

        }

        public void UpdatePlayingCursorUI()
        {
            // The play marker is shown only when the playing song is pooled and is not also the
            // selected song.
            TargetSoundtrackListCellViewers.FirstOrDefault(viewer => viewer.SoundIndex == SoundPlayingIndex)?.SetActiveSoundPlayImage(SoundPlayingIndex != Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex);
        }

        private void InitVerticalScrollButton()
        {
            // PCの時以外、ボタンを表示させない
            if (!Singleton<RuntimeDeviceManager>.Instance.IsRuntimeOnPC())
            {
                // Off PC, both buttons are hidden and get no listeners.
                verticalUpScrollButton.gameObject.SetActive(false);
                verticalDownScrollButton.gameObject.SetActive(false);

                return;
            }
            // 上ボタンを押した時、
            verticalUpScrollButton.onClick.AddListener(() => UpdateScrollValue(amountMoveInScrolling));
            // 下ボタンを押した時、
            verticalDownScrollButton.onClick.AddListener(() => UpdateScrollValue(-amountMoveInScrolling));
        }

        /// <summary>
        /// ゲームパッドにデバイスが切り替わった際に、カーソルの調整を行う
        /// </summary>
        private void CorrectCurrentSoundtrackIndex()
        {
            // 現在見えているトップインデックスが0で最初の曲、または最大値で最後の曲を選択しているときはカーソル位置の修正を行わない
            int currentSoundtrackIndex = Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex;
            // Example: with top 5 and six cells, songs 5 to 10 are in view; a selection of 5, or
            // 12 outside the view, moves the cursor to 6, and a selection of 10 moves it to 9.
            int currentShowingTopSoundtrackIndex = GetShowingTopSoundtrackIndex();
            bool isTopIndex = currentShowingTopSoundtrackIndex == 0 && currentSoundtrackIndex == 0;
            bool isMaxIndex = currentShowingTopSoundtrackIndex == GetMaxTopSoundtrackIndex() && currentSoundtrackIndex == TargetMasterData.TargetSoundInfoArray.Length - 1;
            if (isTopIndex || isMaxIndex)
                return;

            // 上から２番目にある時は、上にあるやつ
            // カーソル位置が見切れているとき、上にあるやつ
            if (currentShowingTopSoundtrackIndex >= currentSoundtrackIndex || currentShowingTopSoundtrackIndex + MaxVisibleViewCount - 1 < currentSoundtrackIndex)
            {
                SelectListCellViewAction(currentShowingTopSoundtrackIndex + 1);
                Debug.Log("カーソル調整：上から２番目");
            }
            // 下から２番目にある時は、下にあるやつ
            else if (currentShowingTopSoundtrackIndex + MaxVisibleViewCount - 1 == currentSoundtrackIndex)
            {
                SelectListCellViewAction(currentShowingTopSoundtrackIndex + MaxVisibleViewCount - 2);
                Debug.Log("カーソル調整：下から２番目");
            }
        }

        // 見切れない最大数のトップインデックスを取得
        private int GetMaxTopSoundtrackIndex()
        {
            // Example: 30 songs and 6 cells give a highest top of 24.
            return TargetMasterData.TargetSoundInfoArray.Length - MaxVisibleViewCount;
        }

        public bool IsSelectedMaxSoundtrackIndex()
        {
            if (Singleton<DXAppRuntimeDataManager>.Instance.CurrentSelectedSoundtrackIndex == TargetMasterData.TargetSoundInfoArray.Length - 1)
                return true;

            return false;
        }
    }
}
