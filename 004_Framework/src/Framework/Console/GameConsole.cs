/*
 * Console host and command registry. Init makes this component the static instance that Open and
 * ToggleOpenClose activate, while commands live in a static dictionary that AddCallback fills
 * whether or not a console exists. AutomationCommand invokes the first registered callback whose
 * key matches, and CheckForAutomatorIntent hands a pending automator body to Automator.Instance.
 */
using System;
using System.Collections.Generic;
using Framework.Automation;
using UnityEngine;

namespace Framework.Console
{
    public class GameConsole : MonoBehaviour
    {
        private static readonly Dictionary<string, Action<string>> _callbacks = new Dictionary<string, Action<string>>();
        private static GameConsole _instance;

        /// <summary>
        /// Uses UnityEngine.Object's bool conversion, so a destroyed instance reports false.
        /// </summary>
        public static bool IsInitialized => _instance;

        public void Init(Settings settings)
        {
            _instance = this;
        }

        public void CheckForAutomatorIntent()
        {
            var intent = Automator.GetAutomatorIntent();
            if (!string.IsNullOrEmpty(intent.Body) && Automator.Instance)
            {
                Automator.Instance.LoadAutomator(intent.Body, intent.QuitOnEnd, intent.Speed);
            }
        }

        public static void Open()
        {
            if (_instance)
            {
                _instance.gameObject.SetActive(true);
            }
        }

        public static void ToggleOpenClose()
        {
            if (_instance)
            {
                _instance.gameObject.SetActive(!_instance.gameObject.activeSelf);
            }
        }

        public static void AddCallback(string category, string name, Action callback, string description)
        {
            // Wraps the parameterless callback so the parameter is dropped.
            AddCallback(category, name, s => callback(), description);
        }

        // a command is "<category>/<name>", followed by " <parameter>" for an Action<string>
        public static void AddCallback(string category, string name, Action<string> callback, string description)
        {
            // Indexer assignment replaces an earlier callback under the same key instead of
            // throwing.
            _callbacks[category + "/" + name] = callback;
        }

        public static void AutomationCommand(string command)
        {
            foreach (var callback in _callbacks)
            {
                // Matches the exact key or the key plus a space, in dictionary order; "Game/Speed
                // 2" passes "2", "Game/Speed" passes null, and "Game/Speed " passes an empty
                // string.
                if (command == callback.Key || command.StartsWith(callback.Key + " "))
                {
                    callback.Value(command.Length > callback.Key.Length ? command.Substring(callback.Key.Length + 1) : null);
                    return;
                }
            }

            Debug.LogWarning("GameConsole: unknown command " + command);
        }
    }
}
