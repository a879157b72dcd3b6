/*
 * Wraps one SoundInfoMaster as the element type of the master asset's array. It exposes the same
 * five values as get-only properties that read straight through to the inner record, and its
 * constructor builds that record from its arguments.
 */
using System;
using UnityEngine;

namespace Seldalia.DXApp.Soundtrack
{
    [Serializable]
    public class SoundInfoMasterWrapper
    {
        /// <summary>
        /// The single serialized record that every property reads on each access; the wrapper
        /// caches nothing itself.
        /// </summary>
        [SerializeField]
        private SoundInfoMaster targetSoundInfo;
        public int SoundNumber { get { return targetSoundInfo.SoundNumber; } }
        public string SoundSourceName { get { return targetSoundInfo.SoundSourceName; } }
        public string SoundTitleSpriteName { get { return targetSoundInfo.SoundTitleSpriteName; } }
        public string SelectingSoundTitleSpriteName { get { return targetSoundInfo.SelectingSoundTitleSpriteName; } }
        public string NotSelectedSoundTitleSpriteName { get { return targetSoundInfo.NotSelectedSoundTitleSpriteName; } }

        public SoundInfoMasterWrapper(
            int soundNumber,
            string soundSourceName,
            string soundTitleSpriteName,
            string selectingSoundTitleSpriteName,
            string notSelectedSoundTitleSpriteName
            )
        {
            targetSoundInfo = new SoundInfoMaster(
                soundNumber,
                soundSourceName,
                soundTitleSpriteName,
                selectingSoundTitleSpriteName,
                notSelectedSoundTitleSpriteName
                );
        }
    }
}
