/*
 * Endpoint name constants and request builders for server calls. GetRequestBase reads the current
 * user from the located IDataService and starts a dictionary with u and p, optionally adding one
 * extra entry.
 */
using System.Collections.Generic;
using Framework.Common;
using Game.Data;

namespace Game.Server
{
    public static class EndPoints
    {
        public const string LoadGameData = "LoadGameData";
        public const string LoadUser = "LoadUser";
        public const string RegisterEndPoint = "RegisterEndPoint";
        public const string ForgotPassword = "ForgotPassword";
        public const string DeleteAccount = "DeleteAccount";
        public const string PurchasesValidator = "PurchasesValidator";
        public const string Army = "Army";
        public const string Model = "Model";
        public const string Map = "Map";
        public const string Match = "Match";

        public static Dictionary<string, object> GetLoadGameDataRequest()
        {
            return new Dictionary<string, object>();
        }

        public static Dictionary<string, object> GetRequestBase(string key = null, object value = null)
        {
            UserDataModel userData = Locator.Get<IDataService>().UserData;
            // A null UserData still yields u and p keys, both with null values.
            var request = new Dictionary<string, object> { { "u", userData?.username }, { "p", userData?.hashedPassword } };
            if (key != null)
            {
                // Add throws ArgumentException for key "u" or "p"; e.g. ("id", 5) gives u, p and
                // id.
                request.Add(key, value);
            }
            return request;
        }
    }
}
