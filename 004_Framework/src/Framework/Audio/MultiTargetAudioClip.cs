/*
 * Serializable multi-target list of AudioClips, used for random clip selection.
 */
using System;
using UnityEngine;

namespace Framework.Audio
{
    [Serializable]
    public class MultiTargetAudioClip : Mvvm.MultiTarget<AudioClip>
    {
    }
}
