using Seldalia.AppCommon.System;

namespace Seldalia.DXApp.System
{
    /// <summary>
    /// DXApp で読み込むアセットのパスを管理するクラス
    /// </summary>
    public class DXAppAssetPathManager : SingletonMonoBehaviour<DXAppAssetPathManager>
    {
        /// <summary>
        /// サウンドのマスターデータのパスを取得する
        /// </summary>
        public string GetSoundMasterDataPath()
        {
            return "Soundtrack/SoundInfoMasterData";
        }

        /// <summary>
        /// 再生する音源のパスを取得する
        /// </summary>
        /// <param name="soundSourceName">音源名</param>
        public string GetSoundSourcePath(string soundSourceName)
        {
            return string.Format("Soundtrack/SoundSource/{0}", soundSourceName);
        }

        /// <summary>
        /// 書き出す音源のバイナリのパスを取得する
        /// </summary>
        /// <param name="soundSourceName">音源名</param>
        public string GetByteSoundSourcePath(string soundSourceName)
        {
            return string.Format("Soundtrack/ByteSoundSource/{0}", soundSourceName);
        }

        /// <summary>
        /// サウンドトラックの UI スプライトアトラスのパスを取得する
        /// </summary>
        public string GetSoundtrackUISpriteAtlasPath()
        {
            return "Soundtrack/SoundtrackUISpriteAtlas";
        }

        /// <summary>
        /// サウンドトラックの背景スプライトアトラスのパスを取得する
        /// </summary>
        /// <param name="number">背景の番号</param>
        public string GetSoundtrackBackgroundSpriteAtlasPath(int number)
        {
            return string.Format("Soundtrack/Background/SoundtrackBackground_{0}", number);
        }
    }
}
