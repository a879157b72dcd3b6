using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.U2D;
using Seldalia.AppCommon.System;
using Seldalia.DXApp.RuntimeData;

namespace Seldalia.DXApp.Soundtrack
{
    /// <summary>
    /// サウンドトラック再生画面での閲覧クラス
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class SoundtrackPlayViewer : MonoBehaviour
    {
        /// <summary>
        /// サウンドソースを再生するオーディオソース
        /// </summary>
        [SerializeField] private AudioSource targetAudioSource;
        /// <summary>
        /// サウンドの再生情報の閲覧オブジェクト
        /// </summary>
        [SerializeField] private SoundtrackPlayInfoViewer targetSoundtrackPlayInfoViewer;
        /// <summary>
        /// サウンドトラックを再度再生する時間の閾値
        /// </summary>
        [SerializeField] private float previousSoundtrackPlayableTime;
        /// <summary>
        /// サウンドボリュームの最大値
        /// </summary>
        private const float MaxSoundVolume = 104f;
        /// <summary>
        /// サウンドの再生状態の変更時に遅延する時間
        /// </summary>
        private const int PlayDelayTime = 100;
        /// <summary>
        /// サウンドの一時停止時に遅延する時間
        /// </summary>
        private const int PauseDelayTime = 100;
        /// <summary>
        /// サウンドのミュート時に遅延する時間
        /// </summary>
        private const int MuteDelayTime = 100;

        /// <summary>
        /// サウンド用のマスターデータ
        /// </summary>
        private SoundInfoMasterData MasterData { get; set; }
        /// <summary>
        /// サウンドトラック再生時の表示を更新するアクション
        /// </summary>
        private Action<int> PlaySoundInfoViewUpdateAction { get; set; }
        /// <summary>
        /// リストにおけるサウンドトラック再生時のスクロール状態応答アクション
        /// </summary>
        private Action<int> ScrollSoundtrackPlaySoundAction { get; set; }
        /// <summary>
        /// サウンドの最後再生時のアニメーション状態応答アクション
        /// </summary>
        private Action FinishedLastSoundAction { get; set; }
        /// <summary>
        /// サウンド再生関数を実行するの際のリスト表示状態を参照するアクション
        /// </summary>
        private Func<bool> IsShowingSoundtrackListAction { get; set; }
        /// <summary>
        /// 再生中の音源の情報を更新するコルーチン
        /// </summary>
        private Coroutine UpdateProcessPlayingSoundSourceCoroutine { get; set; }
        /// <summary>
        /// 曲を再度再生しているかを表す値
        /// </summary>
        private bool IsReplaying { get; set; } = false;
        /// <summary>
        /// 外部からの入力で曲数を1つ進める、または1つ戻す必要があるかどうかを表す値
        /// </summary>
        private bool IsInputedNextOrPrevByPad { get; set; } = false;
        /// <summary>
        /// 直前再生時のサウンド再生時間
        /// </summary>
        private float PrePlayingSoundTime { get; set; }
        /// <summary>
        /// サウンドトラック画面で使われるスプライトをまとめるスプライトアトラス
        /// </summary>
        private SpriteAtlas SoundtrackUISpriteAtlas { get; set; }

        #region キャッシュ系

        /// <summary>
        /// 現在再生しているサウンド番号
        /// </summary>
        private int PlayingSoundIndex { get; set; } = -1;
        /// <summary>
        /// サウンドソースを読みロードするクラス
        /// </summary>
        private SoundSourceLoader PlaySoundSourceLoader { get; set; } = new SoundSourceLoader();

        #endregion

        /// <summary>
        /// ある瞬間に再生中かどうかを返す値
        /// </summary>
        public bool IsPlaying { get { return targetAudioSource.isPlaying; } }
        /// <summary>
        /// 音源のロード処理中かどうかを返す値
        /// </summary>
        private bool IsProcessingPlaySound { get { return SoundSourceLoadTaskCancelTokenSource != null; } }
        /// <summary>
        /// サウンドソース更新処理を非同期で行うタスクを中断するトークンソース
        /// </summary>
        private CancellationTokenSource SoundSourceLoadTaskCancelTokenSource { get; set; }

        /// <summary>
        /// Looping stays off because the update coroutine detects the end by time reaching
        /// PlayTime, and a looping clip would wrap instead.
        /// </summary>
        private void Reset()
        {
            targetAudioSource = GetComponent<AudioSource>();
            targetAudioSource.playOnAwake = false;
            targetAudioSource.loop = false;
        }

        /// <summary>
        /// インスタンスの初期化処理
        /// </summary>
        private void Start()
        {
            targetSoundtrackPlayInfoViewer.SetPlayingTimeChangedValue(ChangePlayingTime);
            targetSoundtrackPlayInfoViewer.SetSoundVolumeChangedValue(ChangeSoundVolume);
            targetSoundtrackPlayInfoViewer.SetChangeSoundPlayAction(() => OperateSoundSourcePlay(PlayingSoundIndex));
            targetSoundtrackPlayInfoViewer.SetMuteAction(ChangeMute);
        }

        /// <summary>
        /// 各キャッシュを破棄する処理
        /// </summary>
        private void OnDestroy()
        {
            // Cancel comes before Dispose so a pending load sees the request.
            SoundSourceLoadTaskCancelTokenSource?.Cancel();
            SoundSourceLoadTaskCancelTokenSource?.Dispose();
            SoundSourceLoadTaskCancelTokenSource = null;

            PlaySoundSourceLoader.RemoveAllAssetReference();
        }

        /// <summary>
        /// サウンドトラック再生画面を呼び出した際の初期化処理
        /// </summary>
        /// <param name="masterData">サウンドあたり使われるマスターデータ情報</param>
        /// <param name="finishedLastSoundAction">サウンド終了時のアニメーション状態応答アクション</param>
        /// <param name="playSoundInfoViewUpdateAction">サウンドトラック再生時の各楽曲の情報表示を更新するアクション</param>
        /// <param name="scrollSoundtrackPlaySoundAction">リストにおけるサウンドトラック再生時のスクロール状態応答アクション</param>
        /// <param name="soundtrackUISpriteAtlas">サウンドで使われるスプライトをまとめたスプライトアトラス</param>
        public void Init(SoundInfoMasterData masterData, Action finishedLastSoundAction, Action<int> playSoundInfoViewUpdateAction, Action<int> scrollSoundtrackPlaySoundAction, Func<bool> isShowingSoundtrackListAction, SpriteAtlas soundtrackUISpriteAtlas)
        {
            MasterData = masterData;
            FinishedLastSoundAction = finishedLastSoundAction;
            PlaySoundInfoViewUpdateAction = playSoundInfoViewUpdateAction;
            ScrollSoundtrackPlaySoundAction = scrollSoundtrackPlaySoundAction;
            IsShowingSoundtrackListAction = isShowingSoundtrackListAction;
            SoundtrackUISpriteAtlas = soundtrackUISpriteAtlas;

            if (Singleton<DXAppRuntimeDataManager>.Instance.HasPlayedSoundtrack)
            {
                targetSoundtrackPlayInfoViewer.UpdateSoundPlayStateImage(false);
            }
            targetSoundtrackPlayInfoViewer.UpdatePlayedSoundtrack();

            targetSoundtrackPlayInfoViewer.Show();
            ChangeVolume(Singleton<DXAppRuntimeDataManager>.Instance.SoundVolume);
            if (Singleton<DXAppRuntimeDataManager>.Instance.IsMute)
            {
                // Runs after ChangeVolume. In the other order, ChangeVolume would overwrite the
                // zero volume.
                Mute(false);
            }

            if (Singleton<DXAppRuntimeDataManager>.Instance.HasPlayedSoundtrack)
            {
                int soundIndex = Singleton<DXAppRuntimeDataManager>.Instance.CurrentPlayedSoundtrackIndex;
                // The stored index must lie within TargetSoundInfoArray.
                string soundSpriteName = MasterData.TargetSoundInfoArray[soundIndex].SoundTitleSpriteName;
                targetSoundtrackPlayInfoViewer.SetSoundTitleSprite(SoundtrackUISpriteAtlas.GetSprite(soundSpriteName));
                targetSoundtrackPlayInfoViewer.SetPlayTime(Singleton<DXAppRuntimeDataManager>.Instance.CurrentPlayedSoundtrackPlayTime);
            }
        }

        /// <summary>
        /// 再生中の音源の情報を更新するコルーチン処理
        /// </summary>
        private global::System.Collections.IEnumerator UpdateProcessPlayingSoundSource()
        {
            // Runs once per frame. It ends when the source reaches PlayTime while no load is
            // pending, and the pending-load check keeps a track change from also advancing. It
            // breaks because RepeatPlaySoundtrack starts its own loop for the next track.
            while (true)
            {
                targetSoundtrackPlayInfoViewer.UpdateSoundPlayingTime(targetAudioSource.time);

                if (!IsProcessingPlaySound && targetAudioSource.time >= targetSoundtrackPlayInfoViewer.PlayTime)
                {
                    RepeatPlaySoundtrack();
                    break;
                }
                yield return null;
            }
        }

        /// <summary>
        /// サウンドの再生状態をパッドの入力により切り替える関数処理
        /// </summary>
        public void OperateSoundSourcePlay(int currentIndex)
        {
            if (PlayingSoundIndex < 0 && !IsShowingSoundtrackListAction())
            {
                return;
            }

            // Branch order matters. A different list selection starts that track first, then a
            // stopped list plays the stored track, then the source pauses or resumes. With
            // PlayingSoundIndex at -1 the second branch is reached only when currentIndex is also
            // -1.
            if (currentIndex != PlayingSoundIndex && IsShowingSoundtrackListAction())
            {
                //再生曲の変更
                IsReplaying = false;
                PlaySoundSource(currentIndex);
            }
            else if (PlayingSoundIndex == -1 && IsShowingSoundtrackListAction())
            {
                //停止状態での再生
                PlaySoundSource(Singleton<DXAppRuntimeDataManager>.Instance.CurrentPlayedSoundtrackIndex);
            }
            else if (IsPlaying)
            {
                //一時停止
                PauseSoundSource();
            }
            else if (SoundSourceLoadTaskCancelTokenSource == null)
            {
                //再生
                UnPauseSoundSource();
            }
        }

        /// <summary>
        /// サウンドソースを読みロードして再生を行う処理
        /// </summary>
        /// <param name="soundIndex">読みロードするサウンドの添え字</param>
        private async void PlaySoundSource(int soundIndex)
        {
            // A negative index starts from the first track. Indices past the array end are not
            // checked.
            PlayingSoundIndex = soundIndex;
            if (PlayingSoundIndex < 0)
            {
                PlayingSoundIndex = 0;
            }

            var soundInfoMasterWrapper = MasterData.TargetSoundInfoArray[PlayingSoundIndex];

            // Only one load is live at a time. The older one is cancelled, and its
            // UpdateSoundSource returns without touching the AudioSource.
            if (SoundSourceLoadTaskCancelTokenSource != null)
            {
                SoundSourceLoadTaskCancelTokenSource.Cancel();
                SoundSourceLoadTaskCancelTokenSource.Dispose();
                SoundSourceLoadTaskCancelTokenSource = null;

                PlaySoundSourceLoader.RemoveUnnecessaryAssetReference();
            }

            // A non-null source marks a load in progress until UpdateSoundSource finishes with it.
            SoundSourceLoadTaskCancelTokenSource = new CancellationTokenSource();
            await UpdateSoundSource(soundInfoMasterWrapper, SoundSourceLoadTaskCancelTokenSource.Token);
        }

        /// <summary>
        /// 音源の更新管理処理
        /// </summary>
        /// <param name="soundInfo">再生するサウンドの情報</param>
        /// <param name="token">音源の更新処理を中断するトークン</param>
        private async Task UpdateSoundSource(SoundInfoMasterWrapper soundInfo, CancellationToken token)
        {
            try
            {
                // Delay and load run together, so a track change takes at least PlayDelayTime (100
                // ms), and quick repeated skips cancel the earlier ones before any clip swap.
                await Task.WhenAll(Task.Delay(PlayDelayTime, token), PlaySoundSourceLoader.LoadSoundSource(soundInfo.SoundSourceName, token));
                targetAudioSource.clip = null;
            }
            catch (TaskCanceledException)
            {
                Debug.Log("再生遅延の中断");
                return;
            }
            // A cancel can land after both tasks have already finished without throwing. This
            // check keeps a superseded load from starting playback.
            if (token.IsCancellationRequested)
            {
                Debug.Log("音源の更新を中断");
                return;
            }

            PlaySoundSourceLoader.RemoveUnnecessaryAssetReference();

            targetSoundtrackPlayInfoViewer.SetPlayTime(PlaySoundSourceLoader.SoundSourceAudioClip.length);
            targetSoundtrackPlayInfoViewer.SetSoundTitleSprite(SoundtrackUISpriteAtlas.GetSprite(soundInfo.SoundTitleSpriteName));
            targetSoundtrackPlayInfoViewer.UpdateSoundPlayStateImage(true);
            PlaySoundInfoViewUpdateAction(PlayingSoundIndex);
            // Set only by next or previous input, so only those scroll the list.
            if (IsInputedNextOrPrevByPad)
            {
                //外部入力によって音楽が選択された場合はスクロール位置を調整
                IsInputedNextOrPrevByPad = false;
                ScrollSoundtrackPlaySoundAction(PlayingSoundIndex);
            }

            // HasPlayedSoundtrack still reflects the state before this play, since the index is
            // written below.
            if (!Singleton<DXAppRuntimeDataManager>.Instance.HasPlayedSoundtrack)
            {
                targetSoundtrackPlayInfoViewer.Show();
            }

            targetAudioSource.clip = PlaySoundSourceLoader.SoundSourceAudioClip;
            Debug.Log($"次の曲を再生します。：{targetAudioSource.clip.name}");
            targetAudioSource.time = 0;
            // Resumes from PrePlayingSoundTime only when the loaded track is the one recorded as
            // last played, so this must run before the index is written below. The stored seek is
            // used once, so a restart of the same track begins at 0.
            if (Singleton<DXAppRuntimeDataManager>.Instance.CurrentPlayedSoundtrackIndex == PlayingSoundIndex)
            {
                targetAudioSource.time = PrePlayingSoundTime;
                PrePlayingSoundTime = 0;
            }
            targetAudioSource.Play();
            // Written only after playback starts, so cancelled loads leave the stored state
            // unchanged.
            Singleton<DXAppRuntimeDataManager>.Instance.CurrentPlayedSoundtrackIndex = PlayingSoundIndex;
            Singleton<DXAppRuntimeDataManager>.Instance.CurrentPlayedSoundtrackPlayTime = PlaySoundSourceLoader.SoundSourceAudioClip.length;

            // Clearing the source ends IsProcessingPlaySound. That lets the end check fire and
            // lets PlayNextSoundtrack act again.
            SoundSourceLoadTaskCancelTokenSource.Dispose();
            SoundSourceLoadTaskCancelTokenSource = null;

            // Stopping the old loop keeps a single update coroutine running.
            if (UpdateProcessPlayingSoundSourceCoroutine != null)
            {
                StopCoroutine(UpdateProcessPlayingSoundSourceCoroutine);
                UpdateProcessPlayingSoundSourceCoroutine = null;
            }
            targetSoundtrackPlayInfoViewer.UpdatePlayedSoundtrack();
            UpdateProcessPlayingSoundSourceCoroutine = StartCoroutine(UpdateProcessPlayingSoundSource());
        }

        /// <summary>
        /// サウンドの再生時間を変更する処理
        /// </summary>
        /// <param name="position">再生時間を決定する割合値</param>
        private void ChangePlayingTime(float position)
        {
            // A position of 1 or more is ignored, so a seek never lands on the very end of the
            // clip.
            if (position >= 1)
            {
                return;
            }

            // With no clip loaded, the seek is stored and applied when the recorded track next
            // loads. For example, PlayTime 200 and position 0.25 give 50 s.
            if (targetAudioSource.clip == null)
            {
                PrePlayingSoundTime = targetSoundtrackPlayInfoViewer.PlayTime * position;
                targetSoundtrackPlayInfoViewer.UpdateSoundPlayingTime(PrePlayingSoundTime);
            }
            else
            {
                targetAudioSource.time = targetSoundtrackPlayInfoViewer.PlayTime * position;
                targetSoundtrackPlayInfoViewer.UpdateSoundPlayingTime(targetAudioSource.time);
            }
        }

        /// <summary>
        /// 前のサウンド曲を選択して再生する処理
        /// </summary>
        private void PlayPreviousSoundSource()
        {
            // At the first track the same track plays again rather than wrapping.
            var nextIndex = PlayingSoundIndex - 1;
            if (nextIndex < 0)
            {
                nextIndex = 0;
            }

            IsInputedNextOrPrevByPad = true;
            PlaySoundSource(nextIndex);
        }

        /// <summary>
        /// 次のサウンド曲を選択して再生する処理
        /// </summary>
        private void PlayNextSoundSource()
        {
            var nextIndex = PlayingSoundIndex + 1;
            // Past the last track nothing plays, and the scroll flag set by PlayNextSoundtrack is
            // cleared.
            if (nextIndex >= MasterData.TargetSoundInfoArray.Length)
            {
                IsInputedNextOrPrevByPad = false;
                return;
            }
            IsReplaying = false;
            PlaySoundSource(nextIndex);
        }

        /// <summary>
        /// 次のサウンド曲を再生する処理
        /// </summary>
        public void PlayNextSoundtrack()
        {
            // Ignored while a load is in progress or when nothing is playing.
            if (IsProcessingPlaySound || PlayingSoundIndex < 0)
            {
                return;
            }

            IsInputedNextOrPrevByPad = true;
            PlayNextSoundSource();
        }

        /// <summary>
        /// サウンドトラック曲を再度再生する処理
        /// </summary>
        private void ReplayPlayingSoundtrack()
        {
            Debug.LogFormat("曲を再度再生します:曲番号{0}", PlayingSoundIndex);
            IsReplaying = true;
            PlaySoundSource(PlayingSoundIndex);
        }

        /// <summary>
        /// サウンドトラックを再読みする処理
        /// </summary>
        public void CuePlayingSoundtrack()
        {
            if (PlayingSoundIndex < 0)
            {
                return;
            }

            // A press restarts the current track. A further press within
            // previousSoundtrackPlayableTime seconds of that restart moves to the previous track
            // instead.
            if (IsReplaying && targetAudioSource.time < previousSoundtrackPlayableTime)
            {
                PlayPreviousSoundSource();
                return;
            }
            ReplayPlayingSoundtrack();
        }

        /// <summary>
        /// サウンドを繰り返し再生する処理
        /// </summary>
        private void RepeatPlaySoundtrack()
        {
            // After the last track, playback stops and -1 is stored, which makes
            // HasPlayedSoundtrack false.
            if (PlayingSoundIndex + 1 >= MasterData.TargetSoundInfoArray.Length)
            {
                FinishedLastSoundAction();
                targetSoundtrackPlayInfoViewer.UpdateSoundPlayStateImage(false);
                targetSoundtrackPlayInfoViewer.UpdateSoundPlayingTime(0);
                targetSoundtrackPlayInfoViewer.SetPlayTime(0);
                PauseSoundSource();
                PlayingSoundIndex = -1;
                Singleton<DXAppRuntimeDataManager>.Instance.CurrentPlayedSoundtrackIndex = PlayingSoundIndex;
                targetSoundtrackPlayInfoViewer.UpdatePlayedSoundtrack();
            }
            else
            {
                PlayNextSoundSource();
            }
        }

        #region 基礎処理

        /// <summary>
        /// サウンド再生を一時停止する処理
        /// </summary>
        private async void PauseSoundSource()
        {
            // The pause lands after PauseDelayTime. The update loop stops so the end check cannot
            // fire while paused.
            if (!IsPlaying)
            {
                return;
            }

            await Task.Delay(PauseDelayTime);
            targetAudioSource.Pause();
            targetSoundtrackPlayInfoViewer.UpdateSoundPlayStateImage(false);
            if (UpdateProcessPlayingSoundSourceCoroutine != null)
            {
                StopCoroutine(UpdateProcessPlayingSoundSourceCoroutine);
                UpdateProcessPlayingSoundSourceCoroutine = null;
            }
        }

        /// <summary>
        /// サウンド再生を一時停止から再開する処理
        /// </summary>
        private async void UnPauseSoundSource()
        {
            // The loop restarts after resuming so elapsed time and the end check continue.
            if(IsPlaying)
            {
                return;
            }

            await Task.Delay(PlayDelayTime);
            targetAudioSource.UnPause();
            targetSoundtrackPlayInfoViewer.UpdateSoundPlayStateImage(true);
            if (UpdateProcessPlayingSoundSourceCoroutine != null)
            {
                StopCoroutine(UpdateProcessPlayingSoundSourceCoroutine);
                UpdateProcessPlayingSoundSourceCoroutine = null;
            }
            UpdateProcessPlayingSoundSourceCoroutine = StartCoroutine(UpdateProcessPlayingSoundSource());
        }

        #endregion

        #region サウンド音声系

        /// <summary>
        /// サウンドの音量を上げる処理
        /// </summary>
        public void UpVolume()
        {
            // ChangeVolume clamps, so repeated presses stop at 0 or 104.
            ChangeVolume(Singleton<DXAppRuntimeDataManager>.Instance.SoundVolume + soundChangeVolume);
        }

        /// <summary>
        /// サウンドの音量を下げる処理
        /// </summary>
        public void DownVolume()
        {
            ChangeVolume(Singleton<DXAppRuntimeDataManager>.Instance.SoundVolume - soundChangeVolume);
        }
        /// <summary>
        /// サウンドボリュームの増減値
        /// </summary>
        [SerializeField] private int soundChangeVolume;

        /// <summary>
        /// サウンドの再生音量を変更する処理
        /// </summary>
        /// <param name="volume">再生音量</param>
        private void ChangeVolume(int volume)
        {
            // Volume is kept as an integer from 0 to 104. For example, 52 sets the AudioSource to
            // 0.5.
            int currentVolume = Mathf.Clamp(volume, 0, (int)MaxSoundVolume);

            targetAudioSource.volume = currentVolume / MaxSoundVolume;
            targetSoundtrackPlayInfoViewer.UpdateSoundVolume(targetAudioSource.volume);
            Singleton<DXAppRuntimeDataManager>.Instance.SoundVolume = currentVolume;
        }

        /// <summary>
        /// サウンドの再生音量の変更処理
        /// </summary>
        /// <param name="value">再生音量を決定する割合値</param>
        private void ChangeSoundVolume(float value)
        {
            // While muted, a slider change to 0 is ignored, so the stored volume keeps its level
            // for Unmute.
            if (Singleton<DXAppRuntimeDataManager>.Instance.IsMute && value <= 0)
            {
                return;
            }
            // For example, a slider value of 0.5 becomes 52.
            ChangeVolume((int)(value * MaxSoundVolume));
        }

        /// <summary>
        /// サウンドの再生状態をミュート状態にする処理
        /// </summary>
        /// <param name="isMuteDelay">遅延処理有無</param>
        private async void Mute(bool isMuteDelay)
        {
            if (isMuteDelay)
            {
                await Task.Delay(MuteDelayTime);
            }
            // Only the AudioSource volume is zeroed. The stored SoundVolume stays so Unmute can
            // restore it.
            targetAudioSource.volume = 0;
            Singleton<DXAppRuntimeDataManager>.Instance.IsMute = true;
            targetSoundtrackPlayInfoViewer.UpdateSoundVolume(targetAudioSource.volume);
            Debug.Log("ミュートON");
        }

        /// <summary>
        /// サウンドの再生状態をミュート解除される処理
        /// </summary>
        private async void Unmute()
        {
            //ミュートOFF切り替え時に若干の遅延を生じる
            await Task.Delay(MuteDelayTime);

            // For example, a stored 78 gives 0.75.
            targetAudioSource.volume = Singleton<DXAppRuntimeDataManager>.Instance.SoundVolume / MaxSoundVolume;
            Singleton<DXAppRuntimeDataManager>.Instance.IsMute = false;
            targetSoundtrackPlayInfoViewer.UpdateSoundVolume(targetAudioSource.volume);
            Debug.Log("ミュートOFF");
        }

        /// <summary>
        /// サウンドの再生状態のミュート状態を変更する処理
        /// </summary>
        public void ChangeMute()
        {
            if (Singleton<DXAppRuntimeDataManager>.Instance.IsMute)
            {
                Unmute();
            }
            else
            {
                Mute(true);
            }
        }

        #endregion

        /// <summary>
        /// サウンドトラック再生情報の可視化処理
        /// </summary>
        public void ShowSoundPlayInfoUI()
        {
            targetSoundtrackPlayInfoViewer.Show();
        }
    }
}
