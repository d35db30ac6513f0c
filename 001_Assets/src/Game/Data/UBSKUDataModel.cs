/*
 * Serialized purchasable SKU with store ids, amounts, active flag and language id.
 */
namespace Game.Data
{
    public class UBSKUDataModel
    {
        public int id;
        public string google_id;
        public string ios_id;
        public int amount;
        public int amount_mobile;
        public int active;
        public int language_id;
    }
}
