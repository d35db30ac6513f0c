/*
 * Answer of the remote purchase validation; an isError value of 1 means the purchase failed.
 */
namespace Framework.Purchases
{
    public class PurchaseValidationResultModel
    {
        public string error;
        public int    isError;
        public string amount;
        public string name;
    }
}
