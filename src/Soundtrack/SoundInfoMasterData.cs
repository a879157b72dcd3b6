/*
 * Defines the asset type that stores the soundtrack master list. The CreateAssetMenu entry lets an
 * asset be created in the editor, and the serialized wrapper array keeps the order entered there.
 */
using UnityEngine;

namespace Seldalia.DXApp.Soundtrack
{
    [CreateAssetMenu(menuName = "ScriptableObject/SoundInfoMasterData")]
    public class SoundInfoMasterData : ScriptableObject
    {
        [SerializeField]
        private SoundInfoMasterWrapper[] targetSoundInfoArray;
        public SoundInfoMasterWrapper[] TargetSoundInfoArray
        {
            get
            {
                return targetSoundInfoArray;
            }
            private set
            {
                targetSoundInfoArray = value;
            }
        }
    }
}
