/*
 * Maps Unity's runtime platform to a coarse device kind once, when the singleton is first read,
 * and answers the PC and Xbox checks from that stored value. Editor platforms are kept apart from
 * PC, so code gated on IsRuntimeOnPC, such as the pagination mouse overlay, does not run in the
 * editor.
 */
using Seldalia.AppCommon.System;
using UnityEngine;

namespace Seldalia.AppCommon.RuntimeDevice
{
    /// <summary>
    /// 実行しているデバイスを判定するクラス
    /// </summary>
    public class RuntimeDeviceManager : Singleton<RuntimeDeviceManager>
    {
        /// <summary>
        /// 実行しているデバイスの種類
        /// </summary>
        public DeviceModelType DeviceModel { get; private set; }

        /// <summary>
        /// 実行中のプラットフォームからデバイスの種類を決める
        /// </summary>
        public RuntimeDeviceManager()
        {
            // Application.platform does not change while the app runs, so deciding once in the
            // constructor is enough.
            switch (Application.platform)
            {
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.LinuxPlayer:
                    DeviceModel = DeviceModelType.PC;
                    break;
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.LinuxEditor:
                    DeviceModel = DeviceModelType.Editor;
                    break;
                case RuntimePlatform.PS4:
                    DeviceModel = DeviceModelType.PS4;
                    break;
                case RuntimePlatform.PS5:
                    DeviceModel = DeviceModelType.PS5;
                    break;
                // The older XboxOne target and the GameCore Xbox One and Series targets all count
                // as Xbox.
                case RuntimePlatform.XboxOne:
                case RuntimePlatform.GameCoreXboxOne:
                case RuntimePlatform.GameCoreXboxSeries:
                    DeviceModel = DeviceModelType.Xbox;
                    break;
                case RuntimePlatform.Switch:
                    DeviceModel = DeviceModelType.Switch;
                    break;
                // Any other platform, such as mobile or WebGL, becomes None, and both checks then
                // return false.
                default:
                    DeviceModel = DeviceModelType.None;
                    break;
            }
        }

        /// <summary>
        /// PC で実行しているかどうか
        /// </summary>
        public bool IsRuntimeOnPC()
        {
            return DeviceModel == DeviceModelType.PC;
        }

        /// <summary>
        /// Xbox で実行しているかどうか
        /// </summary>
        public bool IsRuntimeOnXbox()
        {
            return DeviceModel == DeviceModelType.Xbox;
        }
    }
}
