/*
 * Draws a lines-of-sight model through a per-instance copy of a sprite material. OnModelChange
 * hides the whole object when no part is enabled. Otherwise it switches the CIRCLE and
 * CORNER_LINES shader keywords and passes base size, reach distance and two ratios as shader
 * floats. It shows and assembles the wheeling curves only for non-round bases with wheels enabled.
 */
using Framework.Mvvm;

using UnityEngine;

namespace Game.Table
{
    public class SimpleLinesOfSightVMBinder : ViewModel<SimpleLinesOfSightModel>
    {
        /// <summary>
        /// Shader property ids are looked up once from the field names, so each field name must
        /// match the shader property exactly.
        /// </summary>
        private static readonly int _Width = Shader.PropertyToID(nameof(_Width));
        private static readonly int _Height = Shader.PropertyToID(nameof(_Height));
        private static readonly int _Distance = Shader.PropertyToID(nameof(_Distance));
        private static readonly int _CircleRatio = Shader.PropertyToID(nameof(_CircleRatio));
        private static readonly int _CornersRatio = Shader.PropertyToID(nameof(_CornersRatio));
        private static readonly int _CurvedBaseRadius = Shader.PropertyToID(nameof(_CurvedBaseRadius));

        private static readonly string CIRCLE = "CIRCLE";
        private static readonly string CORNER_LINES = "CORNER_LINES";

        [SerializeField] private SpriteRenderer _spriteRenderer;

        [SerializeField] private WheelingCurves _wheelingCurves;

        private Material _material;

        private void Awake()
        {
            // The shared material is copied so keyword and float changes affect only this
            // renderer.
            _spriteRenderer.material = _material = new Material(_spriteRenderer.sharedMaterial);
            // A fixed 1000-unit box around the origin keeps the renderer's bounds large, so
            // culling does not hide an overlay that extends past the sprite.
            _spriteRenderer.bounds = new Bounds(Vector3.zero, 1000 * Vector3.one);
        }

        protected override void OnModelChange()
        {
            if (!Model.HasCircle && !Model.HasCorners && !Model.HasWheels)
            {
                if (gameObject.activeSelf)
                {
                    gameObject.SetActive(false);
                }
                return;
            }

            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            if (Model.HasCircle)
            {
                _material.EnableKeyword(CIRCLE);
            }
            else
            {
                _material.DisableKeyword(CIRCLE);
            }

            if (Model.HasCorners)
            {
                _material.EnableKeyword(CORNER_LINES);
            }
            else
            {
                _material.DisableKeyword(CORNER_LINES);
            }

            // Round bases send zero width and height and use half the width as a radius instead,
            // e.g. a round base of width 32 gives width 0, height 0 and radius 16.
            _material.SetFloat(_Width, Model.IsRoundBase ? 0 : Model.Width);
            _material.SetFloat(_Height, Model.IsRoundBase ? 0 : Model.Height);

            var curvedBaseRadius = Model.IsRoundBase ? Model.Width * 0.5f : 0;
            _material.SetFloat(_CurvedBaseRadius, curvedBaseRadius);

            // The drawn reach is the larger enabled distance, e.g. circle 6 and corners 3 with
            // both enabled gives 6, while corners alone gives 3.
            var distance = Mathf.Max(Model.HasCorners ? Model.DistanceCorners : 0, Model.HasCircle ? Model.DistanceCircle : 0);
            _material.SetFloat(_Distance, distance);

            // Each ratio is its own distance over the other, both offset by the base radius and
            // capped at 1, or 1 when the other part is off; e.g. circle 6, corners 3, radius 0
            // gives circle ratio 1 and corners ratio 0.5.
            _material.SetFloat(_CircleRatio, Model.HasCorners ? Mathf.Min(1, (Model.DistanceCircle + curvedBaseRadius) / (Model.DistanceCorners + curvedBaseRadius)) : 1);
            _material.SetFloat(_CornersRatio, Model.HasCircle ? Mathf.Min(1, (Model.DistanceCorners + curvedBaseRadius) / (Model.DistanceCircle + curvedBaseRadius)) : 1);

            // Wheeling curves are never shown on round bases, even with HasWheels set.
            if (Model.HasWheels && !Model.IsRoundBase)
            {
                if (!_wheelingCurves.gameObject.activeSelf)
                {
                    _wheelingCurves.gameObject.SetActive(true);
                }
                _wheelingCurves.Assemble(Model);
            }
            else
            {
                if (_wheelingCurves.gameObject.activeSelf)
                {
                    _wheelingCurves.gameObject.SetActive(false);
                }
            }
        }
    }
}
