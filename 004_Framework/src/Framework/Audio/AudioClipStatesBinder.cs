/*
 * Plays an audio clip through the located IAudioService whenever this binder receives new
 * properties, reading only the properties listed in ExposedProperties and treating any others as
 * unset. A clip comes from one of three sources, checked in a fixed order. When IsMusic is exposed
 * and set, the clip goes to PlayMusic with a fade time. Otherwise it goes to PlaySound, subject to
 * an optional minimum gap since this binder last played a sound. Loop is applied to whatever
 * AudioSource the service returns.
 */
using Framework.Common;
using Framework.Extensions;

namespace Framework.Audio
{
    using System;
    using UnityEngine;
    using Framework.Mvvm;

    public class AudioClipStatesBinder : StatesBinder<AudioClipStatesBinder.Properties>
    {
        [Serializable]
        public class Properties : PropertiesBase
        {
            [SerializeField]
            public AudioClip AudioClip;
            [SerializeField, Observes(typeof(AudioClip))]
            public Observer ObserverAudioClip;
            [SerializeField]
            public MultiTargetAudioClip RandomAudioClip;
            [SerializeField]
            public float Delay;
            [SerializeField]
            public bool IsMusic;
            [SerializeField]
            public bool Loop;
            [SerializeField]
            public float FadeTime;
            [SerializeField]
            public float PreventNextSoundOverlap;
        }
        
        protected override void OnProperties (Properties properties)
        {
            var delay = 0f;
            if (ExposedProperties.Contains("Delay"))
            {
                delay = properties.Delay;
            }
            AudioClip clip = null;
            // Source order is RandomAudioClip, then AudioClip, then ObserverAudioClip; if none is
            // exposed, clip stays null and is still passed to the service.
            if (ExposedProperties.Contains("RandomAudioClip"))
            {
                // Random.Range with int bounds excludes the upper bound, so any index from 0 to
                // Length - 1 can be picked.
                clip = properties.RandomAudioClip.targets[UnityEngine.Random.Range(0, properties.RandomAudioClip.targets.Length)];
            }
            else if (ExposedProperties.Contains("AudioClip"))
            {
                clip = properties.AudioClip;
            }
            else if (ExposedProperties.Contains("ObserverAudioClip"))
            {
                clip = properties.ObserverAudioClip.GetValue<AudioClip>();
            }

            AudioSource audioSource = null;
            if (ExposedProperties.Contains("IsMusic") && properties.IsMusic)
            {
                var fadeTime = 0f;
                if (ExposedProperties.Contains("FadeTime"))
                {
                    fadeTime = properties.FadeTime;
                }
                audioSource = Locator.Get<IAudioService>().PlayMusic(clip, delay, fadeTime);
            }
            else if(!ExposedProperties.Contains("PreventNextSoundOverlap") || properties.PreventNextSoundOverlap <= Time.realtimeSinceStartup - _lastTimePlayed)
            {
                audioSource = Locator.Get<IAudioService>().PlaySound(clip, delay);
                _lastTimePlayed = Time.realtimeSinceStartup;
            }
            
            // The service may return no source, for example when nothing was played, so loop is
            // only set on a real one.
            if (audioSource)
            {
                audioSource.loop = ExposedProperties.Contains("Loop") && 
                                   properties.Loop;
            }
        }
        
        /// <summary>
        /// New components start with AudioClip exposed, so a fixed clip is the default source.
        /// </summary>
        private void Reset()
        {
            ExposedProperties.AddUnique("AudioClip");
        }

        /// <summary>
        /// Realtime of this binder's last sound; it starts at 0, so the first sound passes the
        /// overlap check once that many seconds have elapsed since startup.
        /// </summary>
        private float _lastTimePlayed;
    }
}
