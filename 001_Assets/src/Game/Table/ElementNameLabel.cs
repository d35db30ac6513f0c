/*
 * Keeps a name tag under a table element in step with its ElementBinaryData. When the shown text
 * changes, it rebuilds the text, resizes the label and its background, colours it by owner and
 * places it below the element. On every change it also sets a rotation opposite to the model's.
 * OnEnable reapplies the model, because updates are skipped while the component is disabled.
 */
using Framework.Common;
using Framework.Extensions;
using Framework.Mvvm;
using Game.Chat;
using Game.Common.BinaryData;
using TMPro;
using UnityEngine;

namespace Game.Table
{
    public class ElementNameLabel : ViewModel<ElementBinaryData>
    {
        [SerializeField] TMP_Text _text;
        [SerializeField] SpriteRenderer _bg;
        [SerializeField] Color[] _colors;

        protected override void OnModelChange()
        {
            if (enabled)
            {
                // The wound line is appended unless the element's info block is set to show info
                // only.
                string name = Model.name;
                var infoStats = InfoStats.GetInfoBlock(M);
                if (infoStats.Show != InfoStats.ShowType.Info)
                {
                    name += "\n" + infoStats.GetTextByWounds(M.wounds);
                }
                
                // Size, colour and position are recomputed only when the text differs. Rotation
                // still updates on every change.
                if (_text.text != name)
                {
                    _text.text = name;
                    ((RectTransform) _text.transform).sizeDelta = new Vector2(200, 30);
                    float width = Mathf.Min(200, _text.preferredWidth);
                    float height = _text.preferredHeight;
                    ((RectTransform) _text.transform).sizeDelta = new Vector2(width, height);
                    // The background pads the text by 10 on each side and 8 above and below.
                    _bg.size = new Vector2(width + 20, height + 16);

                    if (Model.UserId != 0)
                    {
                        // The colour index is the number of non-spectator players listed before
                        // the owner, so spectators use no colour. Wrapping with modulo reuses
                        // colours when there are more players than colours.
                        int colorIndex = 0;
                        foreach (var player in Locator.Get<ChatService>().Model.Players)
                        {
                            if (player.id == Model.userId)
                            {
                                break;
                            }

                            if (!player.isSpectator)
                            {
                                colorIndex++;
                            }
                        }
                        
                        _text.color = _colors[colorIndex % _colors.Length];
                    }
                    else
                    {
                        _text.color = Color.gray;
                    }
                    
                    // Below the element's centre by half its length, half the label height and 19
                    // more. Length 100 with label height 30 gives y = −84.
                    transform.SetY(-(Model.length * 0.5f) - height / 2 - 19);
                }

                // The label is instantiated as a child of the element, and this rotation is
                // opposite to the model's rotation.
                transform.SetRotation2D(-Model.rotation);
            }
        }

        void OnEnable()
        {
            if (Model != null)
            {
                OnModelChange();
            }
        }
    }
}
