/*
 * State binder that writes an Inspector-configured message to the Unity console when its
 * properties are applied. It picks Log, LogWarning, LogError or LogException from the configured
 * LogType.
 */
using System;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Utils
{
    public class DebugLogStatesBinder : StatesBinder<DebugLogStatesBinder.Properties>
    {
        protected override void OnProperties(Properties properties)
        {
            // For the Exception type, the text is wrapped in a new Exception because LogException
            // takes an exception rather than a string.
            if(properties.LogType == LogType.Log)
                Debug.Log(properties.Message);
            else if (properties.LogType == LogType.Warning)
                Debug.LogWarning(properties.Message);
            else if (properties.LogType == LogType.Error)
                Debug.LogError(properties.Message);
            else if (properties.LogType == LogType.Assert)
            {
                
            }
            else if (properties.LogType == LogType.Exception)
                Debug.LogException(new Exception(properties.Message));
        }

        [Serializable]
        public class Properties : PropertiesBase
        {
            [SerializeField, Required] public LogType LogType;
            [SerializeField, Required] public string Message;
        }
    }
}
