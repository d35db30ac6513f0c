using Framework.Common.Mvvm;
using Game.Common.Data;
using System;

namespace Game.Common.BinaryData
{
    public class ElementBinaryData : ObservableModel, IElementInfo
    {
        // GENERAL
        public int userId; // owner userId
        public int uniqueId; // every element has an unique id in the room, matches javascript id
        public int modelId; // corresponds to xml component id
        public byte elementType; // 0: base, 1: scenic, 2: model, 3: tool

        public ElementType ElementType {
            get {
                switch (elementType) {
                    case 0: return ElementType.Container;
                    case 1: return ElementType.Scenic;
                    case 2: return ElementType.Model;
                    case 3: return ElementType.Tool;
                    default: throw new ArgumentOutOfRangeException();
                }
            }
            set {
                switch (value) {
                    case ElementType.Container:
                        elementType = 0; break;
                    case ElementType.Scenic:
                        elementType = 1; break;
                    case ElementType.Model:
                        elementType = 2; break;
                    case ElementType.Tool:
                        elementType = 3; break;
                }
            }
        }

        public float x;
        public float y;
        public float rotation;
        
        public int UserId => userId;

        public string name;
        public string Name {
            get => name;
            set { name = value; }
        }

        public string info;
        public string Info {
            get => info;
            set { info = value; }
        }

        public string extra;
        public int hidden; // 0: not hidden, 1: hidden
        public int activated; // 0: not activated; >0: activated (for command counters)

        // BASES
        public float width;
        public float length;

        // CONTAINERS
        public int containerColumns;
        public int containerRows;
        public float containerFormationSpace;

        // MODEL IMAGES
        public float pivot_x;
        public float pivot_y;
        public int texture_width;
        public int texture_height;
        public float image_scale;
        // no rotation here

        // versions:
        // used only to stop setting the image when severer is < 1 and the client has cache
        // therefore functionality does not depend upon it being set correctly + is set only in addmodel event
        public int version;

        // MODELS
        public int base_shape; // base shapes: 0: round, 1: square, 2: rect

        // MODELS AND TOOLS
        public int containerUniqueId;
        public int wounds;

        public bool IsEditableByPlayer(PlayerBasicData player) => !player.isSpectator && (userId == 0 || userId == player.id);

        /*
         * ViewModel references this object directly, and imagePath is not static, so we don't need OnPropertyChanged when image_url changes.
         */
        public void ReplaceData(ElementBinaryData element) {
            userId = element.userId;
            uniqueId = element.uniqueId;
            modelId = element.modelId;
            elementType = element.elementType;

            x = element.x;
            y = element.y;
            rotation = element.rotation;

            name = element.name;
            info = element.info;
            extra = element.extra;
            hidden = element.hidden;
            activated = element.activated;

            width = element.width;
            length = element.length;

            containerColumns = element.containerColumns;
            containerRows = element.containerRows;
            containerFormationSpace = element.containerFormationSpace;

            pivot_x = element.pivot_x;
            pivot_y = element.pivot_y;
            texture_width = element.texture_width;
            texture_height = element.texture_height;
            image_scale = element.image_scale;

            version = element.version;
            base_shape = element.base_shape;
            containerUniqueId = element.containerUniqueId;
            wounds = element.wounds;
        }
    }
}
