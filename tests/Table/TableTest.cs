/*
 * Shared setup and helpers for the table tests. EnterRoom takes the game from start through
 * loading, sign-in and joining the room, connects the second player if the callback did not, and
 * only then builds the table hierarchy, so Tc and the managers are set only after it returns. The
 * other helpers act as a player would, through dragged touches, window methods invoked by name and
 * the undo stack. Each one runs a few frames so the table can process the step, and tests then
 * read back the messages that BobGot collects.
 */
using System.Collections.Generic;
using System.Linq;
using Backend;
using Framework.Common;
using Framework.Common.Data;
using Framework.Mvvm;
using Framework.Touch;
using Game.Chat;
using Game.Common.BinaryData;
using Game.Common.Data;
using Game.Data;
using Game.Multiplayer;
using Game.Table;
using PlayerIOClient;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests.Jobs;

// Base of the table tests: alice signed in, in the match room "match" (she made it, so she plays), and the table
// screen built as its prefab holds it: TableComponents with its board (ground, collider, element planes), the table's
// components and the templates they clone, wired as their fields say. Bob, a second player, connects directly.
public abstract class TableTest : GameTest
{
    protected const string Room = "match";
    /// <summary>
    /// Set by BuildTable; null until EnterRoom has run.
    /// </summary>
    protected TableComponents Tc;
    protected TableContent Content => Tc.TableContent;
    protected UnitActivationManager Activation;
    protected UnitMarkersManager Markers;
    protected ReformationBinder Reformation;
    protected Connection Bob;
    /// <summary>
    /// Every message the second player's connection receives, in arrival order; tests read the
    /// latest one of a type through Last.
    /// </summary>
    protected readonly List<Message> BobGot = new();
    /// <summary>
    /// Read from the data service on each use, so it reflects the signed-in user.
    /// </summary>
    protected static int MyId => Locator.Get<IDataService>().UserData.id;
    protected static TableMapModel Map => Locator.Get<TableMapService>().Model;
    protected static List<Message> Sent => RoomServer.Received;

    protected void EnterRoom(System.Action before = null)
    {
        StartGame();
        Assert.True(Load().Get<bool>("_isDone")); // the game data (unit symbols) comes with the loader
        SignIn();
        foreach (var id in new[] { 111, 206 }) Backend.Store.FindModel(id).Image = AssetServer.GroundPng; // opaque
        // The caller's setup runs after sign-in and before joining, so any messages it sends are
        // already in the room when this player joins.
        before?.Invoke();
        bool? joined = null;
        PlayerIOHelper.JoinRoom(Room, "Match", "", ok => joined = ok);
        // Fails unless the join callback has arrived and reported success.
        Assert.True(RunUntil(() => joined != null) && joined == true);
        // Keeps a connection the setup already made, such as one whose room creator is the second
        // player.
        Bob ??= Connect();
        BuildTable();
    }

    /// <summary>Bob joins the match room straight through the Player.IO stand-in (as the game's service does).</summary>
    protected Connection Connect(string createdBy = "alice")
    {
        Connection bob = null;
        // The second player's identity: user id 900 and name "bob", which tests use to recognise
        // its messages.
        var join = new Dictionary<string, string> { { "userId", "900" }, { "username", "bob" }, { "rank", "1" } };
        // roomCreatedBy comes from createdBy, which the room tests vary to make the signed-in
        // player a spectator.
        var room = new Dictionary<string, string> { { "name", "Match" }, { "password", "" }, { "roomCreatedBy", createdBy }, { "isLobby", "0" } };
        PlayerIO.Authenticate(PlayerIOHelper.PlayerioGameId, "public", join, null, client =>
            client.Multiplayer.CreateJoinRoom(Room, "UB2_v10", true, room, join, c =>
            {
                bob = c;
                // From the moment the connection exists, each message it receives is kept in
                // BobGot.
                c.OnMessage += (_, m) => BobGot.Add(m);
            }, null), null);
        // bob is set by the join callback, so it is still null if that callback has not run by the
        // time Connect returns.
        return bob;
    }

    protected void BuildTable()
    {
        // The event system and its input module are created before any table part, so
        // EventSystem.current and the module instance exist for Drag and for the tests.
        new GameObject("EventSystem", typeof(EventSystem), typeof(ExtendedStandaloneInputModule));
        var root = new GameObject("Table");
        // The root stays inactive while parts are added and wired, so no component's Awake or
        // OnEnable runs before its fields are set. Activating the root at the end starts them all
        // together.
        root.SetActive(false);
        // Templates go under an inactive holder, so they stay inactive while the table runs.
        var clonables = Go("Clonables", root.transform, false).transform;
        var board = Part<RectTransform>("Board", root.transform);
        board.sizeDelta = new Vector2(1600, 900);
        var collider = Part<BoxCollider2D>("GroundCollider", board);
        var ground = Part<MeshRenderer>("Ground", board);
        ground.sharedMaterial = new Material(Shader.Find("Standard"));
        // The order of these names is the order of planes[0..3] handed to TableComponents below.
        var planes = new[] { "Scenics", "ModelBases", "Models", "Tools" }.Select(n => Part<ElementsPlane>(n, board)).ToArray();
        var lines = Go("Lines", board).transform;
        var cursors = Go("Cursors", board).transform;
        // Each line-of-sight part gets its own sprite and a wheeling-curves child with its own
        // sprite, built under it first.
        var linesOfSight = Part<SimpleLinesOfSightVMBinder>("LinesOfSight", clonables, t => F(("_spriteRenderer", Sprite("S", t)),
            ("_wheelingCurves", Part<WheelingCurves>("W", t, w => F(("_spriteRenderer", Sprite("S", w)))))));
        var content = Part<TableContent>("Content", root.transform);
        var c = content.transform;
        var distance = Go("DistanceLine", c);
        Part<RectTransform>("Line", distance.transform);
        Text("Text", distance.transform);
        var arrows = Go("SortingArrows", c);
        Part<TouchManager>("ArrowUp", arrows.transform);
        Part<TouchManager>("ArrowDown", arrows.transform);
        var colors = new[] { Color.red, Color.blue };
        Set(content, ("_rotationArrow", Part<TouchManager>("RotationArrow", c)), ("_pivotRotationButton", Part<TouchManager>("Pivot", c)),
            ("_linesOfSight", Part<SimpleLinesOfSightVMBinder>("LOS", c, t => F(("_spriteRenderer", Sprite("S", t)),
                ("_wheelingCurves", Part<WheelingCurves>("W", t, w => F(("_spriteRenderer", Sprite("S", w)))))))),
            ("_wheelingCurves", Part<WheelingCurves>("Wheeling", c, t => F(("_spriteRenderer", Sprite("S", t))))),
            ("_distanceLine", distance), ("_sortingArrows", arrows), ("_actionText", Text("ActionText", c)),
            ("_modelBaseClonable", Part<ModelsBaseContainer>("ModelsBase", clonables, t => F(("_plainBase", Go("Plain", t)), ("_tongueBase", Go("Tongue", t))))),
            ("_specialMeterClonable", Part<SpecialMeter>("SpecialMeter", clonables, t => F(("_circle1", Part<TouchManager>("C1", t)),
                ("_circle2", Part<TouchManager>("C2", t, c2 => { c2.localPosition = new Vector3(0, 101.6f, 0); return F(); })), // 4'' open
                ("_text", Text("T", t)), ("_bar", Go("Bar", t, true, typeof(SpriteRenderer), typeof(BoxCollider2D)).transform)))),
            ("_textOnTableClonable", Part<TextOnTable>("Note", clonables, t => F(("_text", Text("T", t)), ("_bg", Go("Bg", t).transform)))),
            ("_timerOnTableClonable", Part<TimerOnTable>("Timer", clonables)));
        // Each consumer gets its own Observer, pointed at the content and at a named observable.
        var selected = new Observer();
        Set(selected, ("_component", content), ("_observableName", "_singleElementData"));
        Activation = Part<UnitActivationManager>("Activation", root.transform, ("_selectedElementObserver", selected), ("_clonableActivation", Sprite("A", clonables)));
        var selected2 = new Observer();
        Set(selected2, ("_component", content), ("_observableName", "_singleElementData"));
        Markers = Part<UnitMarkersManager>("Markers", root.transform, ("_selectedElementObserver", selected2),
            ("_clonableMarker", Part<MarkerVM>("Marker", clonables)), ("_highlighter", Sprite("H", root.transform)));
        var single = new Observer();
        Set(single, ("_component", content), ("_observableName", "_singleElement"));
        Reformation = Part<ReformationBinder>("Reformation", root.transform, ("_baseElement", single));
        var cursor = Part<CursorComponent>("Cursor", cursors, t => F(("_text", Text("T", t)), ("_colors", colors)));
        // The cursor and line templates are disabled, so only their clones show; the cursor and
        // drawing tests rely on this when they count children.
        cursor.gameObject.SetActive(false);
        var line = Part<LineRenderer>("Line", lines);
        line.positionCount = 0;
        line.gameObject.SetActive(false);
        Tc = Part<TableComponents>("TableComponents", root.transform, ("_tableElements", board), ("_tableDrawing", Part<TableDrawing>("Drawing", root.transform)),
            ("_tableZoom", Part<TableZoom>("Zoom", root.transform)), ("_tableContent", content),
            ("_tableCommandsUndoRedo", Part<TableCommandsUndoRedo>("UndoRedo", root.transform)), ("_unitActivationManager", Activation),
            ("_scenics", planes[0]), ("_modelBases", planes[1]), ("_models", planes[2]), ("_tools", planes[3]),
            ("_background", Go("Background", root.transform)), ("_ground", ground), ("_groundCollider", collider),
            ("_tableBorders", Part<RectTransform>("Borders", board)), ("_renderCamera", Part<Camera>("RenderCamera", root.transform)),
            ("_squaredLine", Part<RectTransform>("SquaredLine", root.transform)), ("_lineClonable", line), ("_simpleLinesOfSight", linesOfSight),
            ("_woundsCounter", Part<WoundsCounter>("Wounds", clonables)),
            ("_elementNameLabel", Part<ElementNameLabel>("Label", clonables, t => F(("_text", Text("T", t)), ("_bg", Sprite("B", t)), ("_colors", colors)))),
            ("_cursor", cursor));
        Tc.transform.SetAsFirstSibling();
        Part<TableGround>("TableGround", root.transform);
        var chat = Part<ChatVM>("Chat", root.transform);
        Part<TableVM>("TableVM", root.transform);
        root.SetActive(true);
        Invoke(chat, "RegisterToMultiplayer"); // the chat panel's binder, as the table opens
        Frames();
    }

    protected static void Frames(int n = 3)
    {
        // Three frames by default: the settling time each helper below allows after acting.
        for (int i = 0; i < n; i++) Engine.Frame();
    }

    private static GameObject Go(string name, Transform parent, bool active = true, params System.Type[] types)
    {
        // The object is built inactive, so added components start only once it is parented and
        // activated as requested.
        var go = new GameObject(name);
        go.SetActive(false);
        foreach (var t in types) go.AddComponent(t);
        // With worldPositionStays false, the local transform is kept as created instead of being
        // adjusted for the parent.
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Used when no field needs one of the part's own children, so the fields are passed as a fixed
    /// list.
    /// </summary>
    private static T Part<T>(string name, Transform parent, params (string, object)[] fields) where T : Component => Part<T>(name, parent, _ => fields);

    /// <summary>A part whose fields may name its own children (made under it first): what a clone copies.</summary>
    private static T Part<T>(string name, Transform parent, System.Func<Transform, (string, object)[]> fields) where T : Component
    {
        // Created inactive, so the fields, including children made by the fields callback, are in
        // place before the component starts.
        var go = Go(name, parent, false, typeof(T));
        var c = go.GetComponent<T>();
        Set(c, fields(go.transform));
        // Under an inactive parent, such as the table root during building, the component still
        // waits for that parent to be activated.
        go.SetActive(true);
        return c;
    }

    /// <summary>
    /// Lets the fields callbacks above write F(...) instead of an array expression.
    /// </summary>
    private static (string, object)[] F(params (string, object)[] fields) => fields;

    private static void Set(object target, params (string name, object value)[] fields)
    {
        // Each pair names a field on the target and the value that SetField assigns to it.
        foreach (var (n, v) in fields) SetField(target, n, v);
    }

    private static SpriteRenderer Sprite(string name, Transform parent) => Part<SpriteRenderer>(name, parent);
    private static TMP_Text Text(string name, Transform parent) => Part<TextMeshProUGUI>(name, parent);

    // ---- acting on the table as a player does ----

    /// <summary>A unit as the army window asks for it (RequestToAddModels; the room answers with AddElementsList).</summary>
    protected void AddUnit(int columns = 2, int rows = 2, List<int> symbols = null, int modelId = 111)
    {
        var model = Backend.Store.FindModel(modelId);
        // Copies the store's model fields, with a fixed 100 × 100 texture at image scale 4.
        var data = new ModelDataModel { id = model.id, name = model.name, info = model.info, width = model.width, length = model.length,
            pivot_x = model.pivot_x, pivot_y = model.pivot_y, texture_width = 100, texture_height = 100, image_scale = 4, base_shape = model.base_shape };
        // The three frames let the room's reply build the container, the models and any symbol
        // tools before the test reads them.
        Content.RequestToAddModels(data, ElementType.Model, 100, 100, userId: MyId, columns: columns, rows: rows, formationSpace: 12.5f, symbolsIds: symbols);
        Frames();
    }

    /// <summary>A tool from the tools window (category 18: meters and rulers; 19: symbols, notes, timers).</summary>
    protected ElementOnTable AddTool(int id, int category = 18)
    {
        var tools = Add<ToolsWindow>(); // it opens on the meters
        // Waits for the window's first list to load before switching category.
        Assert.True(RunUntil(() => tools.Get<IList<ModelDataModel>>("_models")?.Count > 0));
        // The category enum is a non-public type nested in ToolsWindow, so the number is converted
        // to it through reflection.
        Invoke(tools, "_setCategory", System.Enum.ToObject(typeof(ToolsWindow).GetNestedType("Category", System.Reflection.BindingFlags.NonPublic), category));
        Assert.True(RunUntil(() => tools.Get<IList<ModelDataModel>>("_models")?.Any(m => m.id == id) == true));
        Invoke(tools, "_addModel", tools.Get<IList<ModelDataModel>>("_models").First(m => m.id == id));
        Frames();
        // The last tool element is taken as the one just added.
        return Tc.Tools.Elements.Last();
    }

    /// <summary>A touch as the event system hands it: down at a screen point, dragged to another, up.</summary>
    protected static void Drag(TouchManager tm, Vector2 from, Vector2 to)
    {
        // The pointer data marks the target as entered and hovered, as the event system would for
        // a pointer over it.
        var data = new PointerEventData(EventSystem.current) { pointerEnter = tm.gameObject };
        data.hovered.Add(tm.gameObject);
        Input.mousePosition = from;
        ExecuteEvents.Execute<IPointerEnterHandler>(tm.gameObject, data, ExecuteEvents.pointerEnterHandler);
        ExecuteEvents.Execute<IPointerDownHandler>(tm.gameObject, data, ExecuteEvents.pointerDownHandler);
        // Across these three frames the pointer moves from the start, through the midpoint, to the
        // end, with the button still down.
        Engine.Frame();
        Input.mousePosition = (from + to) / 2; // the touch starts moving: that frame's delta is not applied
        Engine.Frame();
        Input.mousePosition = to;
        Engine.Frame();
        ExecuteEvents.Execute<IPointerUpHandler>(tm.gameObject, data, ExecuteEvents.pointerUpHandler);
        // Three frames after release let the table finish handling the touch before the assertions
        // run.
        Frames();
    }

    /// <summary>
    /// A press and release at the screen centre with no movement.
    /// </summary>
    protected static void Tap(TouchManager tm) => Drag(tm, Px(0, 0), Px(0, 0));

    /// <summary>The screen point of a point in world units (the UI camera's view, centred).</summary>
    protected static Vector2 Px(float x, float y) => new((x / Framework.Display.ScreenSizeHelper.Width + 0.5f) * Screen.width,
        (y / Framework.Display.ScreenSizeHelper.Height + 0.5f) * Screen.height);

    /// <summary>
    /// Reads a non-public instance field declared on the object's runtime type. GetField returns
    /// null for a missing field or one that is private to a base class, and the GetValue call then
    /// throws.
    /// </summary>
    protected static T Field<T>(object o, string name) =>
        (T)o.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(o);

    /// <summary>
    /// Both go through the table's command stack and then wait three frames.
    /// </summary>
    protected void Undo() { Invoke(Tc.TableCommandsUndoRedo, "Undo"); Frames(); }
    protected void Redo() { Invoke(Tc.TableCommandsUndoRedo, "Redo"); Frames(); }

    /// <summary>
    /// Returns null when no message of that type has arrived, so a later argument read on the
    /// result throws.
    /// </summary>
    protected Message Last(List<Message> messages, string type) => messages.LastOrDefault(m => m.Type == type);

    protected void BobSends(string type, params object[] args)
    {
        // The frames after sending let this player's table apply the message before the test
        // checks it.
        Bob.Send(type, args);
        Frames();
    }

    /// <summary>
    /// Element lists travel as a byte array in argument 0.
    /// </summary>
    protected static ElementsListBinaryData List(Message m) => m.GetByteArray(0).GetObject<ElementsListBinaryData>();
}
