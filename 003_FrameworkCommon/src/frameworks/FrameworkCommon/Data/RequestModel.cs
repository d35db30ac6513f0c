/*
 * Holds user id, user token and a sync id.
 */
namespace Framework.Common.Data
{
    public class RequestModel
    {
        public string UserId;
        public string UserToken;
        public uint SyncId;
    }
}
