// Stand-in for the Player.IO client SDK (PlayerIOClient.Message): a type and a list of values, read back with the
// type they were sent with.
namespace PlayerIOClient
{
    public class Message
    {
        private readonly object[] _values;

        private Message(string type, object[] values)
        {
            Type = type;
            _values = values;
        }

        public string Type { get; }

        public static Message Create(string type, params object[] parameters)
        {
            return new Message(type, parameters);
        }

        public int GetInt(uint index) => (int)_values[index];
        public float GetFloat(uint index) => (float)_values[index];
        public bool GetBoolean(uint index) => (bool)_values[index];
        public string GetString(uint index) => (string)_values[index];
        public byte[] GetByteArray(uint index) => (byte[])_values[index];
    }
}
