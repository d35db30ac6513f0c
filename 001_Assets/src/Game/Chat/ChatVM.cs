/*
 * Binds ChatModel to the view through ChatService. The actions are registered once the service is
 * initialized and forward to it. SetObservables republishes the model fields, passing each list
 * whether the last change name matched it. It also fires the MessageSent and ReceivedNewMessage
 * triggers when the model's changed name equals ChatService's constants. Every read goes through
 * M?, so a missing model publishes nulls.
 */
using Framework.Mvvm;
using Game.Common.Data;
using System.Collections;
using UnityEngine;

namespace Game.Chat
{
    public class ChatVM : ViewModelService<ChatModel, ChatService>
    {
        private Observable<string> StringMessage;

        public ChatVM()
        {
            AddObservable("StringMessage", ref StringMessage);
        }

        protected override void OnServiceInitialized()
        {
            SetAction("RegisterToMultiplayer", () => { S.RegisterToMultiplayer(); });
            SetAction<Category>("SelectCategory", (c) => { S.SelectCategory(c); });
            SetAction<string>("SubmitStringMessage", SubmitStringMessage);
            SetAction("CopyChatToClipboard", () => { S.CopyChatToClipboard(); });

            SetAction("ToggleLogMovements", () => { S.ToggleLogMovements(); });
            SetAction("ToggleUseCentimeters", () => { S.ToggleUseCentimeters(); });
            SetAction("ToggleHideCursors", () => { S.ToggleHideCursors(); });

        }

        protected override void SetObservables()
        {
            Set("Category", M?.Category);
            SetList("ChatMessages", M?.ChatMessages, M?.GetChangedName() == "ChatMessages");
            SetList("Players", M?.Players, M?.GetChangedName() == "Players");
            Set("PlayersCount", M?.Players.Count);
            Set("LastMessageType", M?.LastMessageType);
            Set("RoomName", M?.RoomName);
            Set("RoomPassword", M?.RoomPassword);
            Set("HasPassword", M?.HasPassword);

            Set("LogMovements", M?.LogMovements);
            Set("UseCentimeters", M?.UseCentimeters);
            Set("HideCursors", M?.HideCursors);

            Set("CursorIntervalMilliseconds", M?.CursorIntervalMilliseconds);

            SetTrigger("MessageSent", M?.GetChangedName() == ChatService.MessageSent);
            SetTrigger("ReceivedNewMessage", M?.GetChangedName() == ChatService.ReceivedNewMessage);

        }

        /// <summary>
        /// After forwarding the text, the input observable is cleared at the end of the frame
        /// rather than immediately.
        /// </summary>
        private void SubmitStringMessage(string message)
        {
            S.SubmitStringMessage(message);
            StartCoroutine(SetInputToNull());
        }

        private IEnumerator SetInputToNull()
        {
            yield return new WaitForEndOfFrame();
            Set("StringMessage", "");
        }
    }
}
