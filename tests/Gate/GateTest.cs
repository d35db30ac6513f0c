using System;
using System.Collections.Generic;
using System.Linq;
using Framework.Assets;
using Framework.Common;
using Framework.Common.Data;
using Framework.Mvvm;
using Framework.Popups;
using Framework.Popups.Message;
using Framework.Purchases;
using Framework.Touch;
using Framework.Utils;
using Game.Chat;
using Game.Common.BinaryData;
using Game.Common.Data;
using Game.Data;
using Game.Login;
using Game.Multiplayer;
using Game.Popups.EditArmy;
using Game.Popups.EditModel;
using Game.Popups.Map;
using Game.Table;
using PlayerIOClient;
using UnityEngine;
using Xunit;

namespace Tests.Jobs;

// Base of the gate tests: the game started with its game data loaded by the initial loader, and a user signed in with a rank (0: a guest; 2 and above: raised by Store.SetRank).
public abstract class GateTest : GameTest
{
    protected static List<PopupModel> Popups => Locator.Get<IPopupsStackService>().Model.Popups;
    protected static UserDataModel User => Locator.Get<IDataService>().UserData;

    /// <summary>Starts the game, loads its data as the loader does and signs in a user of that rank.</summary>
    protected void Begin(int rank)
    {
        StartGame();
        // Sign-in must come after the loader has finished, so the user's data lands on top of the
        // loaded game data.
        Assert.True(Load().Get<bool>("_isDone"));
        // Rank 0 takes the guest path, so no user is added to the store.
        if (rank == 0)
        {
            var login = Locator.Get<LoginService>();
            login.SignInAsGuest();
            Assert.True(RunUntil(() => login.Model.Connected));
            return;
        }
        // The store keeps the MD5 of the password, not the password itself.
        var user = Backend.Store.AddUser("alice", "secret".MD5String(), "alice@example.com");
        // A new user has rank 1, the last assert relies on it; only ranks above that need SetRank.
        if (rank > 1) Backend.Store.SetRank(user.id, rank);
        SignIn();
        // Checks that the rank set in the store reached the client through the sign-in.
        Assert.Equal(rank, User.rank);
    }

    /// <summary>
    /// SetParent with false keeps the new object's local position, rotation and scale, so it sits
    /// at the parent's origin.
    /// </summary>
    private static T On<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The object is deactivated before the component is added, so the component's Awake and
    /// OnEnable wait until something activates it.
    /// </summary>
    private static T Hidden<T>() where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    /// <summary>The model editor's binder as its popup holds it: the pieces container inside a holder, the model base,
    /// the selection tools, the render camera and the clone popup's source.</summary>
    protected static ModelContainerBinder Editor()
    {
        // The list binder goes on "Pieces", which is a child of a separate "Holder" object.
        var pieces = On<RectTransform>("Pieces", On<RectTransform>("Holder"));
        return Add<ModelContainerBinder>(("_modelBase", On<RectTransform>("ModelBase")), ("_piecesContainer", pieces.gameObject.AddComponent<ListBinder>()),
            ("_squaredLine", On<RectTransform>("SquaredLine")), ("_rotationArrow", On<RectTransform>("RotationArrow")),
            ("_scaleArrow", On<RectTransform>("ScaleArrow")), ("_removeModelPieceButton", On<RectTransform>("Remove")),
            ("_renderCamera", On<Camera>("RenderCamera")), ("_clonePopup", new AssetSource("CloneModelPopup.prefab", "popups")));
    }

    /// <summary>The table's content as the table prefab holds it (its touch arrows, the hidden wheeling curves).</summary>
    protected static TableContent Table()
    {
        // The sorting arrows are one object with two touch children, "ArrowUp" and "ArrowDown".
        var arrows = new GameObject("SortingArrows");
        On<TouchManager>("ArrowUp", arrows.transform);
        On<TouchManager>("ArrowDown", arrows.transform);
        var content = Add<TableContent>(("_rotationArrow", On<TouchManager>("RotationArrow")), ("_sortingArrows", arrows),
            ("_pivotRotationButton", On<TouchManager>("PivotRotation")),
            ("_wheelingCurves", Hidden<WheelingCurves>()), ("_linesOfSight", Hidden<SimpleLinesOfSightVMBinder>()));
        // One frame lets the content's start-up run before any test uses it.
        Engine.Frame();
        return content;
    }

    /// <summary>A pro user at a match table with a wall on ground 3 (48" x 36").</summary>
    protected TableComponents BeginAtTable()
    {
        Begin(2);
        JoinMatchRoom();
        var tc = TablePrefab();
        // LoadedBack() expects this exact wall: model 201 at (100, -50), turned 90°.
        Scenic(tc, 201, 100f, -50f, 90f);
        // Ground 3 at 48 x 36 is the SetGroundSize that LoadedBack() expects.
        Locator.Get<TableMapService>().Set(3, 48, 36);
        return tc;
    }

    /// <summary>The table prefab's objects: its content, the zoom, the ground (48" x 36", the table fitted at scale 1),
    /// the element planes, the render camera and the save/load popup's source; registered by its Awake.</summary>
    protected static TableComponents TablePrefab()
    {
        var table = On<RectTransform>("Table");
        // Inches to millimetres at 25.4 each: 48" gives 1219.2 and 36" gives 914.4.
        table.sizeDelta = new Vector2(48 * 25.4f, 36 * 25.4f);
        var ground = On<MeshRenderer>("Ground", table);
        ground.transform.localScale = new Vector3(48 * 25.4f, 36 * 25.4f, 1);
        // The bounds are set by hand to the scaled size, so the ground reports the same extent as
        // the table.
        ground.bounds = new Bounds(Vector3.zero, ground.transform.localScale);
        var elements = On<RectTransform>("TableElements", table);
        return Add<TableComponents>(("_tableContent", Table()), ("_tableZoom", Hidden<TableZoom>()), ("_ground", ground),
            ("_tableElements", elements), ("_scenics", On<ElementsPlane>("Scenics", elements)),
            ("_modelBases", On<ElementsPlane>("ModelBases", elements)), ("_models", On<ElementsPlane>("Models", elements)),
            ("_tools", On<ElementsPlane>("Tools", elements)), ("_renderCamera", Hidden<Camera>()),
            ("_saveLoadMatchPopupAssetSource", new AssetSource("SaveLoadMatchPopup.prefab", "popups")));
    }

    /// <summary>A scenic on the table, as the table content leaves one in its plane.</summary>
    protected static void Scenic(TableComponents tc, int modelId, float x, float y, float rotation)
    {
        var element = On<ElementOnTable>("Scenic", tc.Scenics.transform);
        element.Model = new ElementBinaryData { ElementType = ElementType.Scenic, modelId = modelId, x = x, y = y, rotation = rotation };
        tc.Scenics.Elements.Add(element);
    }

    /// <summary>Leaves the lobby for a match room, as the lobby's room list does; the table's chat takes the room's players.</summary>
    protected static void JoinMatchRoom()
    {
        bool joined = false;
        PlayerIOHelper.JoinRoom("match", "Match", "", ok => joined = ok);
        // Every later step needs the room, so the test stops here unless the join succeeded.
        Assert.True(RunUntil(() => joined));
        Invoke(Add<ChatVM>(), "RegisterToMultiplayer");
        Assert.NotNull(Locator.Get<IDataService>().PlayerBasicData);
        // Cleared so later asserts only see what the room received after the join.
        RoomServer.Received.Clear();
    }

    /// <summary>What the room received when the table of BeginAtTable() was loaded back: its ground, then its wall.</summary>
    protected static ElementBinaryData LoadedBack()
    {
        // Waits for the list to arrive. The latest list is used in case an earlier one was sent.
        Assert.True(RunUntil(() => RoomServer.Received.Exists(m => m.Type == "AddElementsList")));
        // Single: the loaded table must hold the wall and nothing else.
        var wall = Assert.Single(RoomServer.Received.Last(m => m.Type == "AddElementsList").GetByteArray(0).GetObject<ElementsListBinaryData>().elements);
        Assert.Equal((ElementType.Scenic, 201, 100f, -50f, 90f), (wall.ElementType, wall.modelId, wall.x, wall.y, wall.rotation));
        // Single only holds if Received was cleared before the load, as JoinMatchRoom and the map
        // test do.
        var ground = RoomServer.Received.Single(m => m.Type == "SetGroundSize");
        Assert.Equal((3, 48, 36), (ground.GetInt(0), ground.GetInt(1), ground.GetInt(2)));
        return wall;
    }
}
