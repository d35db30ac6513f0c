/*
 * Plays a clip from an inspector-assigned list, chosen by index, through the located audio
 * service.
 */
using System.Collections.Generic;
using Framework.Common;
using UnityEngine;

namespace Framework.Audio {
    public class AudioPlayer : MonoBehaviour {
        [SerializeField]
        private List<AudioClip> _audioClips;

        public void PlaySoundById(int i) {
            Locator.Get<IAudioService>().PlaySound(_audioClips[i]);
        }
    }
}
