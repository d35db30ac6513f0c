/*
 * Observable model record with dimensions, pivot, texture data and a JSON code string. parsedCode
 * decodes code on first read into a ParsedCode of base settings and piece positions. ReplaceData
 * copies every field from another model, then raises one change notification.
 */
using Framework.Common.Mvvm;
using Framework.Data;

namespace Game.Data
{
    public class ModelDataModel : ObservableModel
    {
        public int id;
        public int user_id;
        public int army_id;
        public string name;
        public string info;
        public int ismap;
        public ModelType modelType;
        public float width;
        public float length;
        public float pivot_x;
        public float pivot_y;
        public int texture_width;
        public int texture_height;
        public float image_scale;
        public int version;
        public int base_shape;
        public string code;

        private ParsedCode _parsedCode;
        public ParsedCode parsedCode
        {
            // Parses once and caches: null, empty or unparseable code yields a fresh ParsedCode
            // with a 25 by 25 base and no positions. Later changes to code are not reparsed while
            // a cached object exists; only assigning parsedCode replaces it.
            get { return _parsedCode ?? (_parsedCode = JSONParser.FromJsonString<ParsedCode>(code, false) ?? new ParsedCode()); }
            set { _parsedCode = value; }
        }

        public void ReplaceData(ModelDataModel model)
        {
            id = model.id;
            user_id = model.user_id;
            army_id = model.army_id;
            name = model.name;
            info = model.info;
            ismap = model.ismap;
            modelType = model.modelType;
            width = model.width;
            length = model.length;
            pivot_x = model.pivot_x;
            pivot_y = model.pivot_y;
            texture_width = model.texture_width;
            texture_height = model.texture_height;
            image_scale = model.image_scale;
            version = model.version;
            base_shape = model.base_shape;
            code = model.code;
            // Reading model.parsedCode parses the source if needed, and both models then share
            // that one ParsedCode instance, so edits through either are seen by both.
            parsedCode = model.parsedCode;
            RaiseChange();
        }

        public class ParsedCode
        {
            public ModelBase modelbase = new ModelBase();
            public ModelPiecePositionModel[] modelPiecePositions = new ModelPiecePositionModel[0];
        }

        public class ModelBase
        {
            public int width = 25;
            public int length = 25;
            public int shape;
            public uint color = 0xFF000000;
        }
    }
}
