/*
 * Serialized startup message with integer active and block values, a title and text.
 */
namespace Game.Data
{
    public class InitialMessageDataModel
    {
        public int active;
        public string title;
        public string message;
        public int block;
    }
}
