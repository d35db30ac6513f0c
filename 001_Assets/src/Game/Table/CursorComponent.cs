/*
 * Table cursor label showing a player's name in a palette color, placed by local coordinates.
 */
using Game.Common.Data;
using TMPro;
using UnityEngine;

namespace Game.Table
{
    public class CursorComponent : MonoBehaviour
    {
        [SerializeField] private TMP_Text _text;
        [SerializeField] private Color[] _colors;

        public void SetUser(PlayerBasicData player, int index)
        {
            _text.text = player.username;
            // Palette index wraps: with 3 colors, index 4 uses _colors[1].
            _text.color = _colors[index % _colors.Length];
            gameObject.SetActive(true);
        }

        public void SetPosition(float x, float y)
        {
            transform.localPosition = new Vector3(x, y, 0);
        }
    }
}
