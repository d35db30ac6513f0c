/*
 * Values for ChatModel.Category, which ChatService.SelectCategory switches between.
 */
using Framework.Console;

namespace Game.Chat
{
    public enum Category
    {
        Chat,
        People,

        Settings
    }

}
