using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Backend;
using Framework.Assets;
using Framework.Common;
using Framework.Events;
using Framework.Popups.Message;
using Game.Data;
using Game.Login;
using Game.Multiplayer;
using Game.Popups.EditArmy;
using Game.Popups.EditModel;
using Game.Popups.Map;
using UnityEngine;
using Xunit;

namespace Tests.Jobs;

// Base of the editor, armies and maps tests: a fresh process's services, the game started with its data loaded and a
// user signed in; prompts delivered go to Prompts.
public abstract class EditorTest : GameTest
{
    protected UserDataModel Me;

    protected EditorTest()
    {   // DomainEvents are static: the handlers of an earlier test (its armies screen) are dropped
        typeof(DomainEvents).GetNestedType("Container`1", BindingFlags.NonPublic).MakeGenericType(typeof(ModelSavedEvent))
            .GetField("Delegates", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, (System.Action<ModelSavedEvent>)(_ => { }));
    }

    protected void Ready(int rank = 1)
    {
        StartGame();
        Assert.True(Load().Get<bool>("_isDone"));
        SignIn("alice", "secret", rank);
        Me = Locator.Get<IDataService>().UserData;
    }

    protected ArmyRecord AddArmy(string name, int userId, string username = "alice", int models = 0)
    {
        var army = new ArmyRecord { id = Store.NextId(Backend.Store.Armies, a => a.id), name = name, user_id = userId, username = username };
        Backend.Store.Armies.Add(army);
        for (int i = 0; i < models; i++)
            Backend.Store.Models.Add(new ModelRecord { id = Store.NextId(Backend.Store.Models, m => m.id), user_id = userId, army_id = army.id, name = "M" + i,
                code = Store.EmptyModelCode(25, 25, 0), position = i });
        return army;
    }

    protected static GameObject Rect(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    // The prompt's yes, as its popup's button.
    protected void Yes() => Prompts.Last().OnYes();

    protected Backend.ApiCall Last(string endpoint, string ev) => Backend.Calls.LastOrDefault(c => c.Endpoint == endpoint && c.Event == ev);

    public override void Dispose()
    {
        Input.KeysHeld.Clear();
        Input.KeysDown.Clear();
        Input.MouseButtonsUp.Clear();
        base.Dispose();
    }
}
