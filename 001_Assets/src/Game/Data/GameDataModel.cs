/*
 * Root of the loaded game data: a config block of string settings, SKU entries, model pieces and
 * unit symbols. Both lookups scan their array linearly by id and return the first match or null,
 * so callers such as the model piece loader meet null for an unknown id.
 */
namespace Game.Data
{
    public class GameDataModel
    {
        public GameConfigsDataModel game_configs;
        public UBSKUDataModel[] skus;
        public ModelPieceDataModel[] model_pieces;
        public ModelDataModel[] unit_symbols;

        /// <summary>
        /// First match wins when ids repeat; a null model_pieces array makes the foreach throw
        /// NullReferenceException.
        /// </summary>
        public ModelPieceDataModel GetModelPieceById(int id)
        {
            foreach (var modelPiece in model_pieces)
            {
                if (modelPiece.id == id)
                {
                    return modelPiece;
                }
            }
            return null;
        }

        public ModelDataModel GetUnitSymbolById(int id)
        {
            foreach (var unitSymbol in unit_symbols)
            {
                if (unitSymbol.id == id)
                {
                    return unitSymbol;
                }
            }
            return null;
        }

        /// <summary>
        /// Every setting arrives as a string, numeric ones included, so readers must parse
        /// max_saving_slots and the like themselves.
        /// </summary>
        public class GameConfigsDataModel
        {
            public string initial_message;
            public string version_code_deprecated;
            public string version_code_soft_deprecated;
            public string hard_deprecation_message;
            public string soft_deprecation_message;
            public string android_download_link;
            public string ios_download_link;
            public string windows_download_link;
            public string mac_download_link;
            public string max_saving_slots;
            public string cursor_interval_milliseconds;
            public string max_personal_maps;
            public string max_models_per_army;
            public string max_personal_armies;
            public string image_max_side;
        }
    }
}
