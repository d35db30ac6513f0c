/*
 * Root MonoBehaviour that boots the framework. Awake applies log filtering, spawns the game
 * console when it is enabled, and sets up screen sizing from the UI camera. Start waits one frame,
 * registers the core and custom services, lets the console check for an automator intent, then
 * sets the _ready observable to true so bound views know services can be located. Update drives
 * the shared ticker every frame and handles the console shortcuts.
 */
using System;
using System.Collections;
using Framework.Console;
using Framework.Display;
using Framework.Mvvm;
using Framework.Ticker;
using Framework.Touch;
using UnityEngine;

namespace Framework
{
    public class Main : ObservableBehaviour, IMain
    {
        [SerializeField] private Camera _uiCamera;
        [SerializeField] private Settings _settings;
        [SerializeField] private GameConsole _gameConsole;
        private bool _isRunning;

        private Observable<bool> _ready;
        
        public MonoBehaviour Behaviour => this;

        /// <summary>
        /// Observables are registered in the constructor so they exist before Awake; Unity creates
        /// the component itself through reflection, so the private constructor still runs.
        /// </summary>
        private Main()
        {
            AddObservable("_ready", ref _ready, false);
        }

        private void Awake()
        {
            _isRunning = true;
            // With logging off, only errors pass the logger filter.
            if (!_settings.LoggerEnabled)
                Debug.unityLogger.filterLogType = LogType.Error;

            if (_settings.GameConsoleActive)
            {
                if (_gameConsole)
                {
                    // The serialized field starts as a prefab and is replaced by the spawned
                    // instance under this object, so later calls reach the live console.
                    _gameConsole = Instantiate(_gameConsole, transform);
                    _gameConsole.Init(_settings);
                }
            }
            ScreenSizeHelper.Init(_uiCamera);
        }

        private IEnumerator Start()
        {
            // Waiting one frame lets other objects finish their own Start before services are
            // registered.
            yield return null;
            RegisterServices();
            
            if (_settings.GameConsoleActive)
            {
                if(_gameConsole)
                    _gameConsole.CheckForAutomatorIntent();
            }

            _ready.Value = true;
        }

        private void RegisterServices()
        {
            MainServices.Init(_settings, this);

            var customServices = GetComponent<CustomServices>();
            if (customServices)
                customServices.Init();
        }

        private void Update()
        {
            TickerController.Update();
            
            if (_settings.GameConsoleActive)
            {
                if (KeyboardHelper.IsControlOrCommandPressed())
                {
                    if (Input.GetKeyUp(KeyCode.BackQuote) || Input.GetKeyUp(KeyCode.Backslash))
                    {
                        // Returning skips the touch check, so a shortcut press does not also
                        // reopen the console.
                        GameConsole.ToggleOpenClose();
                        return;
                    }
                }
                if(Input.touchCount >= 3)
                    GameConsole.Open();
            }
        }

        private void OnDisable()
        {
            // Unity calls OnApplicationQuit before OnDisable at shutdown, so the flag it clears
            // stops this throw on a normal exit.
            if (_isRunning)
                throw new Exception("Main cannot be disable! If this is happening is also likely to disrupt all Coroutine!");
        }

        private void OnApplicationQuit()
        {
            Debug.Log("Application ending after " + Time.realtimeSinceStartup + " seconds!");
            _isRunning = false;
        }

        GameObject IMain.gameObject => gameObject;
        Transform IMain.transform => transform;
    }
}
