/*
 * Observable model holding the on/off switches and volume levels for music and sounds.
 */
using Framework.Common;
using Framework.Common.Mvvm;

namespace Framework.Audio
{
    public class AudioModel : ObservableModel
    {
        public bool SoundsDisabled { get; set; }
        
        public bool MusicDisabled { get; set; }
        
        public float MusicVolume { get; set; }
        
        public float SoundsVolume { get; set; }
    }
}
