/*
 * Saves and loads match files with the ub2 extension through native file dialogs, and has a
 * separate entry point for data uploaded in WebGL builds.
 */
using System;
using System.IO;
using Framework.Extensions;
using SFB;
using UnityEngine;

namespace Game.Popups
{
    public class SaveLoadFilePanel : MonoBehaviour
    {
        private Action<string> _loadCallback;
        
        public void SavePanel(string content)
        {
            string path = StandaloneFileBrowser.SaveFilePanel("Save File", "", "field", "ub2");
            // Nothing is written when no path comes back from the dialog.
            if (!string.IsNullOrEmpty(path))
            {
                File.WriteAllText(path, content);
            }
        }

        public void LoadPanel(Action<string> loadCallback)
        {
            _loadCallback = loadCallback;
            string[] paths = StandaloneFileBrowser.OpenFilePanel("Open File", "", "ub2", false);
            if (paths.Length > 0 && !string.IsNullOrEmpty(paths[0]))
            {
                // Only the first path is used, and its text is decompressed before it reaches the
                // callback.
                _loadCallback.Invoke(File.ReadAllText(paths[0]).GZipStringDecompress());
            }
        }

        public void OnWebGLFileUpload(string data)
        {
            Debug.Log("[SaveLoadFile] Trying to load game match: " + data);
            // Relies on the callback stored by an earlier LoadPanel call and passes the data on
            // unchanged.
            _loadCallback.Invoke(data);
        }
    }
}
