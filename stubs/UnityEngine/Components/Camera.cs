// Stand-in for the Unity engine (UnityEngine.Camera): a view with orthographic screen/world maths; nothing is rendered.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private float _orthographicSize = 5f;
        [SerializeField] private float _nearClipPlane = 0.3f;
        [SerializeField] private RenderTexture _targetTexture;

        // The first enabled camera tagged MainCamera, else the first enabled camera.
        public static Camera main
        {
            get
            {
                var cameras = allCameras;
                return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
            }
        }
        public static Camera[] allCameras => FindObjectsOfType<Camera>();

        public float orthographicSize { get => _orthographicSize; set => _orthographicSize = value; }
        public float nearClipPlane { get => _nearClipPlane; set => _nearClipPlane = value; }
        public RenderTexture targetTexture { get => _targetTexture; set => _targetTexture = value; }
        public int pixelWidth => _targetTexture != null ? _targetTexture.width : Screen.width;
        public int pixelHeight => _targetTexture != null ? _targetTexture.height : Screen.height;

        // No renderer: the target texture is left as it is.
        public void Render() { }

        // Orthographic view centred on the camera: the view height is 2 * orthographicSize world units, z is the distance along forward.
        private float UnitsPerPixel => pixelHeight > 0 ? 2f * _orthographicSize / pixelHeight : 0f;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float upp = UnitsPerPixel;
            var local = new Vector3((position.x - pixelWidth * 0.5f) * upp, (position.y - pixelHeight * 0.5f) * upp, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float upp = UnitsPerPixel;
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return upp == 0f
                ? new Vector3(pixelWidth * 0.5f, pixelHeight * 0.5f, local.z)
                : new Vector3(local.x / upp + pixelWidth * 0.5f, local.y / upp + pixelHeight * 0.5f, local.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
            => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, _nearClipPlane)), transform.forward);
    }
}
