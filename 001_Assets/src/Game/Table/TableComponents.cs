/*
 * Holds inspector-assigned references to the table's parts and registers itself with Locator in
 * Awake, so other code reaches them through Locator.Get<TableComponents>(); SpecialMeter and
 * TableCommandsUndoRedo do so. The references are grouped into core components, element planes,
 * ground and camera, clonable items and a popup asset source. Every field is exposed through a
 * read-only property, so references change only through serialized scene data.
 */
using Framework.Common;
using Framework.Assets;
using UnityEngine;

namespace Game.Table
{
    public class TableComponents : MonoBehaviour
    {
        [Header("Components")]
        [SerializeField] private Transform _tableElements;
        [SerializeField] private TableDrawing _tableDrawing;
        [SerializeField] private TableZoom _tableZoom;
        [SerializeField] private TableContent _tableContent;
        [SerializeField] private TableCommandsUndoRedo _tableCommandsUndoRedo;
        [SerializeField] private UnitActivationManager _unitActivationManager;

        /// <summary>
        /// These properties return the serialized fields directly and are null for any field left
        /// unassigned in the inspector.
        /// </summary>
        public Transform TableElements => _tableElements;
        public TableDrawing TableDrawing => _tableDrawing;
        public TableZoom TableZoom => _tableZoom;
        public TableContent TableContent => _tableContent;
        public TableCommandsUndoRedo TableCommandsUndoRedo => _tableCommandsUndoRedo;
        public UnitActivationManager UnitActivationManager => _unitActivationManager;

        [Header("Elements")]
        [SerializeField] private ElementsPlane _scenics;
        [SerializeField] private ElementsPlane _modelBases;
        [SerializeField] private ElementsPlane _models;
        [SerializeField] private ElementsPlane _tools;

        public ElementsPlane Scenics => _scenics;
        public ElementsPlane ModelBases => _modelBases;
        public ElementsPlane Models => _models;
        public ElementsPlane Tools => _tools;

        [Header("Ground")]
        [SerializeField] private GameObject _background;
        [SerializeField] private MeshRenderer _ground;
        [SerializeField] private BoxCollider2D _groundCollider;
        [SerializeField] private RectTransform _tableBorders;
        [SerializeField] private Camera _renderCamera;

        public GameObject Background => _background;
        public MeshRenderer Ground => _ground;
        public BoxCollider2D GroundCollider => _groundCollider;
        public Camera RenderCamera => _renderCamera;
        public RectTransform TableBorders => _tableBorders;

        [SerializeField] private RectTransform _squaredLine;
        public RectTransform SquaredLine => _squaredLine;

        [Header("Clonable")]
        [SerializeField] private LineRenderer _lineClonable;
        [SerializeField] private SimpleLinesOfSightVMBinder _simpleLinesOfSight;
        [SerializeField] private WoundsCounter _woundsCounter;
        [SerializeField] private ElementNameLabel _elementNameLabel;
        [SerializeField] private CursorComponent _cursor;
        public LineRenderer LineClonable => _lineClonable;
        public SimpleLinesOfSightVMBinder SimpleLinesOfSight => _simpleLinesOfSight;
        public WoundsCounter WoundsCounter => _woundsCounter;
        public ElementNameLabel ElementNameLabel => _elementNameLabel;
        public CursorComponent Cursor => _cursor;

        [Header("Asset Source")]
        [SerializeField] private AssetSource _saveLoadMatchPopupAssetSource;
        public AssetSource SaveLoadMatchPopupAssetSource => _saveLoadMatchPopupAssetSource;

        private void Awake()
        {
            // Locator lookups for this type depend on this registration, so they must run after
            // this Awake.
            Locator.Register(this);
        }
    }
}
