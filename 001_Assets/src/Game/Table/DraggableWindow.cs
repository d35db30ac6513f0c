/*
 * Makes its parent UI window draggable, resizable, pinnable and openable. Awake puts a
 * TouchManager on the window. Touching the window brings it to the front, and moving the touch
 * shifts it within the parent's bounds. Update widens or narrows the window while the separate
 * resize TouchManager is moving. The open, close and pin actions are observables bound to the
 * window's active state and the _isPinned flag.
 */
using Framework.Extensions;
using Framework.Mvvm;
using Framework.Touch;
using UnityEngine;

namespace Game.Table
{
	public class DraggableWindow : ObservableBehaviour
	{
		[SerializeField] TouchManager _resizeTouchManager;
		/// <summary>
		/// x is the minimum and y the maximum width allowed while resizing.
		/// </summary>
		[SerializeField] Vector2 _minMaxWidth;
		private const int _chatSize = 290;
		
		internal Observable<bool> _isPinned;
		private ObservableAction _open;
		private ObservableAction _close;
		private ObservableAction _togglePin;
		private ObservableAction _toggleOpenClose;

		private Transform _window;
		/// <summary>
		/// The parent transform, cached on first access. The window moved and shown is always the
		/// parent, not this object.
		/// </summary>
		private Transform Window {
			get {
				if (_window == null) {
					_window = transform.parent as RectTransform;
				}
				return _window;
			}
		}

		private TouchManager _touchManager;
		
		public DraggableWindow()
		{
			AddObservable(nameof(_isPinned), out _isPinned, false);
			AddObservable(nameof(_togglePin), out _togglePin ).Value = TogglePin;
			
			AddObservable(nameof(_open), out _open).Value = Open;
			AddObservable(nameof(_close), out _close).Value = Close;
			AddObservable(nameof(_toggleOpenClose), out _toggleOpenClose).Value = ToggleOpenClose;
		}

		void Awake()
		{
			_touchManager = Window.GetOrAddComponent<TouchManager>().SetTouchDownDelegate(OnTouchDown);
			_touchManager.SetTouchMoveDelegate(OnTouchMove);
			_touchManager.disablePointerExitHandler = true;
			
			_togglePin.Value = TogglePin;
			
			Window.SetAsLastSibling();
			// Every window starts at 0.7 scale and in front of its siblings.
			Window.SetScale(0.7f);
		}

		private void TogglePin()
		{
			_isPinned.Value = !_isPinned.Value;
		}

		private void Open()
		{
			Window.gameObject.SetActive(true);
		}

		private void Close()
		{
			Window.gameObject.SetActive(false);
		}

		private void ToggleOpenClose()
		{
			Window.gameObject.SetActive(!Window.gameObject.activeSelf);
		}

		void OnTouchDown()
		{
			Window.SetAsLastSibling();
		}

		void OnTouchMove()
		{
			float x = Window.GetX();
			float y = Window.GetY();
			
			var parentRect = (RectTransform) Window.parent;
			// Bounded to the parent's half-size, with the left edge pushed a further _chatSize. A
			// parent 1000 wide allows x from −790 to 500.
			x = Mathf.Clamp(x + _touchManager.deltaMovementPosition.x, -(parentRect.rect.width / 2) - _chatSize, parentRect.rect.width / 2);
			Window.SetX(x);
			
			y = Mathf.Clamp(y + _touchManager.deltaMovementPosition.y, -(parentRect.rect.height / 2), parentRect.rect.height / 2);
			Window.SetY(y);
		}

		void OnEnable()
		{
			if (Window != null)
			{
				Window.SetAsLastSibling();
			}
		}

		private void Update()
		{
			if (_resizeTouchManager != null && _resizeTouchManager.isMoving)
			{
				var parentRect = (RectTransform) transform.parent;
				// Pointer delta is divided by the parent's lossy scale to get local width units,
				// then clamped to _minMaxWidth.
				parentRect.SetSizeWidth(Mathf.Clamp(parentRect.GetSizeWidth() + _resizeTouchManager.deltaMovementPosition.x / parentRect.lossyScale.x, _minMaxWidth.x, _minMaxWidth.y));
			}
		}
	}
}
