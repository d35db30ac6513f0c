/*
 * Restores a ScrollRectPageSnap's page at Start and records later page changes under _saveKey.
 * Temporary keys live in a static dictionary that all instances share for the life of the process,
 * and other keys go through PlayerPrefsProxy. Either way, the restored page defaults to 0 and is
 * applied as an immediate jump.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Framework.Display
{
    using Extensions;
    using Mvvm;
    using Data;

    [RequireComponent(typeof(ScrollRectPageSnap))]
    public class ScrollRectPageSnapSave : MonoBehaviour
    {
        private static Dictionary<string, int> _temporaryLocation = new Dictionary<string, int>();

        [SerializeField]
        [Observes(typeof(int))]
        private Observer _page;

        [SerializeField]
        private string _saveKey;

        [SerializeField]
        private bool _isTemporary;

        void Start()
        {
            int page = 0;

            if (_isTemporary)
            {
                if (_temporaryLocation.ContainsKey(_saveKey))
                {
                    page = _temporaryLocation[_saveKey];
                }
            }
            else
            {
                page = PlayerPrefsProxy.GetInt(_saveKey, 0);
            }

            GetComponent<ScrollRectPageSnap>().GoToPage(page, true);

            _page.AddListener<int>(OnChange);
        }

        void OnChange(int page)
        {
            Save(_isTemporary, _saveKey, page);
        }

        /// <summary>
        /// Usable without an instance; it writes to the same store that Start reads.
        /// </summary>
        public static void Save(bool isTemporary, string saveKey, int page)
        {
            if (isTemporary)
            {
                _temporaryLocation[saveKey] = page;
            }
            else
            {
                PlayerPrefsProxy.SetInt(saveKey, page);
            }
        }

        void OnDestroy()
        {
            this._page.Dispose();
        }
    }
}
