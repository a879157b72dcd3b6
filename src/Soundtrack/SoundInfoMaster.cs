/*
 * Holds the fixed data for one soundtrack entry: its number, the name used to find its audio
 * source, and three sprite names for its title image. Unity serializes the private fields, so the
 * values come either from an edited asset or from the constructor. Every property has a private
 * setter, which makes the record read-only to other classes. SoundInfoMasterWrapper holds one
 * instance and forwards these values.
 */
using System;
using UnityEngine;

namespace Seldalia.DXApp.Soundtrack
{
    [Serializable]
    public class SoundInfoMaster
    {
        [SerializeField]
        private int soundNumber;
        public int SoundNumber
        {
            get
            {
                return soundNumber;
            }
            private set
            {
                soundNumber = value;
            }
        }

        [SerializeField]
        private string soundSourceName;
        public string SoundSourceName
        {
            get
            {
                return soundSourceName;
            }
            private set
            {
                soundSourceName = value;
            }
        }

        /// <summary>
        /// Unity stores the value under the field name soundTitleSpriteNeme, so renaming the field
        /// without a FormerlySerializedAs attribute would drop values already saved in assets.
        /// </summary>
        [SerializeField]
        private string soundTitleSpriteNeme;
          public string SoundTitleSpriteName
        {
            get
            {
                return soundTitleSpriteNeme;
            }
            private set
            {
                soundTitleSpriteNeme = value;
            }
        }

        [SerializeField]
        private string selectingSoundTitleSpriteName;
        public string SelectingSoundTitleSpriteName
        {
            get
            {
                return selectingSoundTitleSpriteName;
            }
            private set
            {
                selectingSoundTitleSpriteName = value;
            }
        }

        [SerializeField]
        private string notSelectedSoundTitleSpriteName;
        public string NotSelectedSoundTitleSpriteName
        {
            get
            {
                return notSelectedSoundTitleSpriteName;
            }
            private set
            {
                notSelectedSoundTitleSpriteName = value;
            }
        }
        
        /// <summary>
        /// Assigns through the private setters, which write the same serialized fields, so an
        /// instance built in code matches one loaded from an asset.
        /// </summary>
        public SoundInfoMaster(
            int soundNumber,
            string soundSourceName,
            string soundTitleSpriteName,
            string selectingSoundTitleSpriteName,
            string notSelectedSoundTitleSpriteName)
        {
            SoundNumber = soundNumber;
            SoundSourceName = soundSourceName;
            SoundTitleSpriteName = soundTitleSpriteName;
            SelectingSoundTitleSpriteName = selectingSoundTitleSpriteName;
            NotSelectedSoundTitleSpriteName = notSelectedSoundTitleSpriteName;
        }
    }
}
