/*
 * A ColorMultiplier variant for a ParticleSystem on the same object. The base color is the main
 * module's start color, and the multiplied result replaces it as a constant start color.
 */
using UnityEngine;
using Framework.Extensions;

namespace Framework.Display
{
    public class ColorMultiplierParticleSystem : ColorMultiplier
    {
        [SerializeField] bool _switchOffAndOn;

        protected override void DefineVisualComponent()
        {
            _visualComponent = GetComponent<ParticleSystem>();
        }
        
        protected override void SetColor()
        {
            if (_visualComponent is ParticleSystem particleSystem)
            {
                if (!_localColorDidSet)
                {
                    _localComponentColor = particleSystem.main.startColor.color;
                }

                ParticleSystem.MainModule main = particleSystem.main;
                main.startColor = new ParticleSystem.MinMaxGradient(MultiplyColor());
                
                // When _switchOffAndOn is set and the object is active, the object is deactivated
                // and reactivated right after the color change.
                if (_switchOffAndOn && gameObject.activeSelf)
                {
                    gameObject.SetActive(false);
                    gameObject.SetActive(true);    
                }

            }
        }
    }
}
