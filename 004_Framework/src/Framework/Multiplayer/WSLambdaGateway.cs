/*
 * Protocol constants and plain data shapes: type codes, emit scopes, the action name, the message
 * envelope with its body, and a room user record.
 */
namespace Framework.Multiplayer
{
    public class WSLambdaGateway
    {
        public const string TYPE_JOIN = "J";
        public const string TYPE_LEAVE = "L";
        public const string TYPE_MESSAGE = "M";

        public const string ACTION_ONMESSAGE = "onMessage";
        
        public const string EMIT_ALL = "A";
        public const string EMIT_ALL_NO_SELF = "ANS";

        public class Message
        {
            public string cid;
            public Body body;

            /// <summary>
            /// For join messages, GatewayWSClientVM reads data as triples of connection id, user id
            /// and user name, rather than the pairs noted below.
            /// </summary>
            public class Body
            {
                public string action; //onMessage
                public string emit; //A(ll) or ANS(All no self)
                public string type; //J(oin), L(eave) or M(essage) 
                public string room;
                public string[] data; //label, value, label, value
            }
        }

        public class User
        {
            public string ConnectionId;
            public string UserId;
            public string UserName;
            /// <summary>
            /// Set true when a user is added from a join message.
            /// </summary>
            public bool Connected;
        }
    }
}
