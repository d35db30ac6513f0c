/*
 * Serialized model piece entry: id, asset file name and category.
 */
namespace Game.Data
{
    public class ModelPieceDataModel
    {
        public int id;
        public string filename;
        public string category;
    }
}
