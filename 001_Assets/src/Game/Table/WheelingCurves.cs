/*
 * Draws the wheeling arcs as a sprite whose own material copy gets its _Size shader float from the
 * model's Size on each model change. One Assemble places the arcs at the front of a unit, mirrored
 * for a left or right pivot, and skips the work when the unit has not moved or changed size. The
 * other Assemble sizes the arcs from a lines-of-sight model and turns on the BOTH shader keyword.
 * The material copy is destroyed together with the object.
 */
using Framework.Extensions;
using Framework.Mvvm;
using UnityEngine;

namespace Game.Table
{
    public class WheelingCurvesModel : Framework.Common.Mvvm.ObservableModel
    {
        public float Size { get; set; }
    }
    
    public class WheelingCurves : ViewModel<WheelingCurvesModel>
    {
        static readonly int _Size = Shader.PropertyToID("_Size");
        
        [SerializeField] private SpriteRenderer _spriteRenderer = null;

        private Material _material = null;
        
        void Awake()
        {
            Model = new WheelingCurvesModel();
            // Per-instance copy, so setting _Size does not change the shared material used by
            // other renderers.
            _spriteRenderer.material = _material = new Material(_spriteRenderer.sharedMaterial);
            _spriteRenderer.bounds = new Bounds(Vector3.zero, Vector3.one * 1000f); // HACK: For making curves always visible
        }
        
        protected override void OnModelChange() => _material.SetFloat(_Size, Model.Size);

        protected override void OnDestroy()
        {
            Destroy(_material);
            base.OnDestroy();
        }
        
        /// <summary>
        /// Last placement, with rotation in z, and last base size; these let Assemble return early
        /// when nothing has changed.
        /// </summary>
        Vector3 _lastPositionAndRotation = Vector3.zero;
        Vector2 _lastBaseSize = Vector2.zero;
        
        public void Assemble(ElementOnTable elementOnTable, WheelingRotationPivot rotationPivotValue)
        {
            if (!gameObject.activeSelf) gameObject.SetActive(true);
            // A negative x scale mirrors the arcs for a right pivot.
            transform.SetScaleX(rotationPivotValue == WheelingRotationPivot.Left ? LocalConstants.INCH_TO_PIXEL : -LocalConstants.INCH_TO_PIXEL, false);
            
            var mX = elementOnTable.Model.x;
            var mY = elementOnTable.Model.y;
            var mR = elementOnTable.Model.rotation;
            var bW = elementOnTable.Model.width;
            var bL = elementOnTable.Model.length;
            if (_lastPositionAndRotation.x == mX &&
                _lastPositionAndRotation.y == mY &&
                _lastPositionAndRotation.z == mR &&
                _lastBaseSize.x == bW &&
                _lastBaseSize.y == bL) return;
            
            _lastPositionAndRotation.x = mX;
            _lastPositionAndRotation.y = mY;
            _lastPositionAndRotation.z = mR;
            _lastBaseSize.y = bL;
                
            var rD = mR * Mathf.Deg2Rad;
            // The offset is half the length plus half the width ahead of the centre: length 40 and
            // width 60 give 50, so at rotation 0 the arcs sit 50 above the unit.
            var tX = bL * 0.5f + bW * 0.5f;
            var dX = Mathf.Sin(rD) * tX;
            var dY = Mathf.Cos(rD) * tX;
            transform.SetPositionAndRotation2D(mX - dX, mY + dY, mR);
                
            // Size is recomputed only when the width changes, as inches (width divided by
            // INCH_TO_PIXEL).
            if (_lastBaseSize.x != bW)
            {
                _lastBaseSize.x = bW;
                Model.Size = bW / LocalConstants.INCH_TO_PIXEL;
                Model.RaiseChange();
            }
        }

        public void Assemble(SimpleLinesOfSightModel simpleLinesOfSightModel)
        {
            Model.Size = simpleLinesOfSightModel.Width;
            Model.RaiseChange();

            // Placed half the height plus half the width along local y.
            var y = simpleLinesOfSightModel.Height * 0.5f + simpleLinesOfSightModel.Width * 0.5f;
            transform.SetY(y, false);
            _material.EnableKeyword("BOTH");
        }
    }
}
