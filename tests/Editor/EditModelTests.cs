/*
 * These tests wire up the model editor popup by hand and drive it through private actions. Open
 * creates the GameObjects the prefab would hold and links EditModelVM, ModelDataModelVMParsed, a
 * ListBinder of piece holders and ModelContainerBinder through observers. Each test then invokes
 * the binder's and view models' private actions by name. Mouse and key input is faked through the
 * Input lists and Engine.Frame. Pieces reads the editing model's piece data and Holder(i) the
 * transform shown for it, so tests can check the data and what is displayed side by side. Undo and
 * Redo go through the view model, and MouseUp marks where one undo group ends.
 */
using System.Linq;
using Framework.Assets;
using Framework.Common;
using Framework.Display;
using Framework.Mvvm;
using Framework.Popups;
using Framework.Touch;
using Game.Data;
using Game.Languages;
using Game.Popups.EditModel;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests.Jobs;

// The model editor popup: EditModelVM, the parsed model's VM, the pieces list and ModelContainerBinder with its handles.
public class EditModelTests : EditorTest
{
    private EditModelVM _vm;
    private ModelDataModelVMParsed _parsed;
    private ListBinder _container;
    private ModelContainerBinder _binder;
    private RectTransform _squaredLine;
    /// <summary>
    /// The model being edited; the binders change its parsedCode directly.
    /// </summary>
    private ModelDataModel _model;

    /// <summary>
    /// Read on every use because adding or removing pieces changes the array's length, which means
    /// a different array.
    /// </summary>
    private ModelPiecePositionModel[] Pieces => _model.parsedCode.modelPiecePositions;
    private Transform Holder(int i) => _container.transform.GetChild(i);

    // The popup as its prefab holds it, opened on a model of the user's own army.
    private void Open(ModelDataModel model = null)
    {
        // Open may follow an earlier sign-in (OpenWith, MyArmy), so it signs in only when no user
        // is set yet.
        if (Me == null) Ready();
        // Screen and Rectangle read the pointer data from this module's instance, and the
        // Backspace test uses the current EventSystem.
        new GameObject("EventSystem", typeof(EventSystem)).AddComponent<ExtendedStandaloneInputModule>();
        // By default the model belongs to a new army of the signed-in user.
        _model = model ?? new ModelDataModel { user_id = Me.id, army_id = AddArmy("Mine", Me.id).id, name = "Knight" };
        _vm = Add<EditModelVM>();
        Invoke(_vm, "SetEditingModel", _model);
        // The parsed view model follows whichever model the editor view model is editing.
        _parsed = Add<ModelDataModelVMParsed>(("_modelObserver", Obs(_vm, "EditingModel")));
        var root = Rect("Editor");
        var zoom = Rect("Zoom", root.transform);
        // The template stays inactive so it is never shown itself.
        var template = Rect("Piece", root.transform, false).AddComponent<ModelPiecePositionVMLoader>();
        // The pieces object starts inactive and is only activated after its observer and template
        // are set, so the list binder does not start without them.
        var pieces = Rect("Pieces", zoom.transform, false);
        _container = pieces.AddComponent<ListBinder>();
        SetField(_container, "_listObserver", Obs(_parsed, "modelPiecePositions"));
        SetField(_container, "_template", template);
        pieces.SetActive(true);
        _squaredLine = Rect("SquaredLine", root.transform).GetComponent<RectTransform>();
        // A zero pivot anchors the selection rectangle at its corner so it can be stretched from
        // there.
        _squaredLine.pivot = Vector2.zero;
        _binder = Add<ModelContainerBinder>(("_modelBase", Rect("Base", root.transform).transform), ("_piecesContainer", _container),
            ("_squaredLine", _squaredLine), ("_rotationArrow", Rect("Rotate", root.transform).transform), ("_scaleArrow", Rect("Scale", root.transform).transform),
            ("_removeModelPieceButton", Rect("Remove", root.transform).transform), ("_renderCamera", new GameObject("RenderCamera").AddComponent<Camera>()));
        // One frame lets the binders subscribe and build a holder for each piece.
        Engine.Frame();
    }

    // Adds pieces from the inventory and waits for each one's asset under its holder.
    private void AddPieces(params int[] ids)
    {
        foreach (var id in ids) Invoke(_vm, "AddPieceToModel", id);
        // The wait ends once each holder has a child, which is the loaded asset of its piece.
        Assert.True(RunUntil(() => Enumerable.Range(0, Pieces.Length).All(i => Holder(i).childCount > 0)));
    }

    // A model of the user's own army with pieces at the given x, opened and loaded.
    private void OpenWith(params float[] xs)
    {
        Ready();
        var army = AddArmy("Mine", Me.id);
        var model = new ModelDataModel { user_id = Me.id, army_id = army.id, name = "Knight" };
        // Every piece uses inventory id 3 and is placed only by its x.
        model.parsedCode.modelPiecePositions = xs.Select(x => new ModelPiecePositionModel { id = 3, x = x }).ToArray();
        Open(model);
        // With no ids this adds nothing and only waits for the existing pieces' assets.
        AddPieces();
    }

    /// <summary>
    /// Goes through the binder's own selection, so a held Control key adds or removes pieces
    /// instead of replacing the selection.
    /// </summary>
    private void Select(int i) => Invoke(_binder, "_selectPiece", Pieces[i]);

    private void Undo() => Invoke(_vm, "Undo");
    private void Redo() => Invoke(_vm, "Redo");
    private ModelContainerBinder.Selection Selection => _binder.Get<ModelContainerBinder.Selection>("_selection");

    // The mouse button released: the end of a drag (its undo group).
    private static void MouseUp()
    {
        // The release is kept for one frame only, so a later frame does not see it again.
        Input.MouseButtonsUp.Add(0);
        Engine.Frame();
        Input.MouseButtonsUp.Clear();
    }

    // The screen point (pixels) over a point of the pieces container, as the input module reads the mouse.
    private Vector3 Screen(float x, float y)
    {
        // Converts from container space to the space of its parent canvas; the half width and
        // height then shift the origin to the bottom-left corner, and k scales from reference
        // units to real pixels.
        var ui = _container.transform.TransformPoint(new Vector3(x, y));
        float k = UnityEngine.Screen.width / ScreenSizeHelper.Width;
        return new Vector3((ui.x + ScreenSizeHelper.Width / 2) * k, (ui.y + ScreenSizeHelper.Height / 2) * k);
    }

    // A rectangle dragged over the background from one container point to another.
    private void Rectangle(float x0, float y0, float x1, float y1)
    {
        // The press position is the rectangle's start corner and the mouse position its current
        // corner; the binder stretches the rectangle and then selects what lies under it.
        ExtendedStandaloneInputModule.Instance.GetPointerEventData().pressPosition = Screen(x0, y0);
        Input.mousePosition = Screen(x1, y1);
        Invoke(_binder, "_moveSquaredLines");
        Invoke(_binder, "_selectPiecesUnderSquaredLines");
    }

    // The mouse moved by (dx, dy) screen pixels during a drag: the input module's delta for the next handle's action.
    private static void MouseBy(float dx, float dy)
    {
        // The frame makes the input module register the move, so the next handle action sees a
        // delta of (dx, dy).
        Input.mousePosition += new Vector3(dx, dy);
        Engine.Frame();
    }

    [Fact]
    public void AModelOpensWithItsPiecesEditableOnlyForItsOwnerAndACategoryListsItsGameDataPieces()
    {
        Ready();
        var model = new ModelDataModel { user_id = Me.id, army_id = 17, name = "Mine" };
        // Only the red factor is set, so the piece should show as (0.5, 1, 1); x 5, rotation 30
        // and scale 2 should appear on its holder.
        model.parsedCode.modelPiecePositions = new[] { new ModelPiecePositionModel { id = 4, x = 5, r = 30, sx = 2, cr = 0.5f } };
        Open(model);
        AddPieces();
        Assert.True(_vm.Get<bool>("IsEditable"));
        Assert.Equal((5f, 30f, 2f), (Holder(0).localPosition.x, Mathf.Round(Holder(0).localEulerAngles.z), Holder(0).localScale.x));
        Assert.Equal(new Color(0.5f, 1f, 1f), Holder(0).GetChild(0).GetComponent<ColorMultiplier>().color);
        // The Weapons category lists the inventory pieces sword and shield.
        Invoke(_vm, "SetCategory", Category.Weapons);
        Assert.Equal(new[] { "sword", "shield" }, _vm.Get<System.Collections.Generic.IList<ModelPieceDataModel>>("InventoryModelPieces").Select(p => p.filename));

        // A model whose user_id differs from the signed-in user is not editable.
        Invoke(_vm, "SetEditingModel", new ModelDataModel { user_id = Me.id + 1, army_id = 17, name = "Theirs" });
        Assert.False(_vm.Get<bool>("IsEditable"));
    }

    [Fact]
    public void AddedPiecesLoadTheirAssetsAndUndoRedo()
    {
        Open();
        AddPieces(3, 4);

        Assert.Equal(new[] { 3, 4 }, Pieces.Select(p => p.id));
        // Piece 4's asset is the shield; the clone and prefab suffixes are stripped before the
        // name is compared.
        Assert.Equal("shield", Holder(1).GetChild(0).name.Replace("(Clone)", "").Replace(".prefab", ""));
        Undo();
        Assert.Equal(new[] { 3 }, Pieces.Select(p => p.id));
        // After the undo the removed piece's holder still exists but is inactive.
        Assert.False(Holder(1).gameObject.activeSelf);
        Redo();
        Assert.Equal(new[] { 3, 4 }, Pieces.Select(p => p.id));
        // The only undone step has been redone, so nothing is left to redo.
        Assert.False(_vm.Get<bool>("CanRedo"));
    }

    [Fact]
    public void PiecesAreSelectedByClickCtrlClickAndRectangle()
    {
        // Two pieces at x -60 and 60 so that a rectangle can cover one or both of them.
        OpenWith(-60, 60);
        Select(0);
        // The layer index follows the single selected piece.
        Assert.Equal((ModelContainerBinder.Selection.One, 0), (Selection, _binder.Get<int>("_layerIndex")));
        Input.KeysHeld.Add(KeyCode.LeftControl);
        Select(1);
        Assert.Equal(ModelContainerBinder.Selection.Multi, Selection);
        // Control-clicking an already selected piece removes it, which leaves piece 1 as the only
        // selection.
        Select(0);
        Assert.Equal((ModelContainerBinder.Selection.One, 1), (Selection, _binder.Get<int>("_layerIndex")));
        Input.KeysHeld.Clear();

        Invoke(_binder, "_deselect");
        Assert.Equal(ModelContainerBinder.Selection.None, Selection);
        // From x -130 to -20 the rectangle covers only the piece at -60.
        Rectangle(-130, -70, -20, 70);
        Assert.Equal((ModelContainerBinder.Selection.One, 0), (Selection, _binder.Get<int>("_layerIndex")));
        // Repeating the rectangle over a piece that is already selected keeps it selected instead
        // of toggling it off.
        Rectangle(-130, -70, -20, 70); // again over the selected piece: still that one piece
        Assert.Equal(ModelContainerBinder.Selection.One, Selection);
        // Widening the rectangle to x 130 takes in both pieces.
        Rectangle(-130, -70, 130, 70);
        Assert.Equal(ModelContainerBinder.Selection.Multi, Selection);
    }

    [Fact]
    public void MovingRotatingAndScalingADragUndoTogetherAndRedo()
    {
        OpenWith(0);
        var piece = Pieces[0];
        Select(0);
        // Two moves of 20 pixels within one drag; each uses the delta of the frame before it.
        MouseBy(20, 0);
        Invoke(_binder, "_moveSelectedPieces");
        MouseBy(20, 0);
        Invoke(_binder, "_moveSelectedPieces");
        float moved = piece.x;
        Assert.True(moved > 0);
        // The holder's position follows the data to three decimal places.
        Assert.Equal(moved, Holder(0).localPosition.x, 3);
        // Releasing the button ends the move drag, so both moves become one undo step.
        MouseUp();
        MouseBy(0, 30);
        Invoke(_binder, "_rotateSelectedPieces");
        float rotated = piece.r;
        Assert.NotEqual(0f, rotated);
        Assert.Equal(rotated, Holder(0).localEulerAngles.z, 3);
        MouseUp();
        // Dragging right and down scales the piece up, with sy kept equal to sx.
        MouseBy(300, -300);
        Invoke(_binder, "_scaleSelectedPieces");
        Assert.True(piece.sx > 1.01f && piece.sy == piece.sx);

        // The first undo reverts only the scale, leaving the rotation in place.
        Undo();
        Assert.Equal((1f, 1f, rotated), (piece.sx, piece.sy, piece.r));
        Undo();
        Assert.Equal((0f, moved), (piece.r, piece.x));
        // A single undo takes the piece back to x 0 past both move steps of the drag.
        Undo();
        Assert.Equal(0f, piece.x, 3);
        Redo();
        Assert.Equal(moved, piece.x, 3);
    }

    [Fact]
    public void MirrorDuplicatePasteDrawOrderAndRemoveUndoRedo()
    {
        OpenWith(-60, 60);
        var (a, b) = (Pieces[0], Pieces[1]);
        Select(1);
        // Mirroring flips the sign of sx and leaves the position at 60.
        Invoke(_binder, "_mirrorSelected");
        Assert.Equal((-1f, 60f), (b.sx, b.x));
        Undo();
        Assert.Equal(1f, b.sx);

        Invoke(_binder, "_duplicateSelected");
        // The copy is offset by +10 in x and -10 in y: 60 becomes 70, and y goes from 0 to -10.
        Assert.Equal((3, 70f, -10f), (Pieces.Length, Pieces[2].x, Pieces[2].y));
        Undo();
        Assert.Equal(new[] { a, b }, Pieces);

        Select(0);
        Invoke(_binder, "_copySelected");
        Assert.True(_binder.Get<bool>("_canPaste"));
        // The pasted piece is a new object at the copied piece's x of -60.
        Invoke(_binder, "_paste");
        Assert.Equal((3, -60f), (Pieces.Length, Pieces[2].x));
        Assert.NotSame(a, Pieces[2]);
        Undo();
        Assert.Equal(2, Pieces.Length);

        Select(0);
        // Shifting by one moves the selected piece one place later in the order, after b.
        Invoke(_binder, "_shiftLayerIndexSelectedPieces", 1);
        Assert.Equal(new[] { b, a }, Pieces);
        // Holders are rebound to the new order, so holder 1 now shows a.
        Assert.Same(a, Holder(1).GetComponent<ModelPiecePositionVMLoader>().Model);
        Undo();
        Assert.Equal(new[] { a, b }, Pieces);
        Redo();
        Assert.Equal(new[] { b, a }, Pieces);

        Invoke(_binder, "_removeSelectedPiecesRequest");
        Assert.Equal(new[] { b }, Pieces);
        // Removing pieces also clears the selection.
        Assert.Equal(ModelContainerBinder.Selection.None, Selection);
        Undo();
        Assert.Equal(new[] { b, a }, Pieces);
    }

    [Fact]
    public void BackspaceRemovesTheSelectedPiecesButNotWhileTypingInATextField()
    {
        OpenWith(-60, 60);
        Select(0);
        // While a text field has focus, Backspace must not remove pieces.
        var name = Rect("Name", _binder.transform).AddComponent<TMPro.TMP_InputField>(); // the model's name field
        EventSystem.current.SetSelectedGameObject(name.gameObject);
        // The key is held down for one frame only.
        void Backspace() { Input.KeysDown.Add(KeyCode.Backspace); Engine.Frame(); Input.KeysDown.Clear(); }
        Backspace();
        Assert.Equal(2, Pieces.Length);

        EventSystem.current.SetSelectedGameObject(null);
        Backspace();
        // With no field focused, the same Backspace removes the selected piece.
        Assert.Single(Pieces);
    }

    [Fact]
    public void TheBaseWidthLengthShapeAndPickedColourAreSetAndUndone()
    {
        Open();
        // The picker shows the base colour, and its pick action sends the picker's uint colour to
        // the parsed view model's _setBaseColor.
        var picker = Add<ColorPicker>(("_modelBaseColor", Obs(_parsed, "_modelBaseColor")));
        var onPick = new ActionObserver();
        SetField(onPick, "_action", Obs(_parsed, "_setBaseColor"));
        SetField(onPick, "_objectToSend", Obs(picker, "_uintColor"));
        SetField(picker, "_onColorPick", onPick);
        Engine.Frame();
        var modelbase = _model.parsedCode.modelbase;

        Invoke(_parsed, "_setBaseWidth", 40);
        Invoke(_parsed, "_setBaseLength", 60);
        Invoke(_parsed, "_setBaseShape", 2);
        // The short hex "FF8" is padded with zeros to FF8000 and gets a full alpha, giving
        // 0xFFFF8000.
        Invoke(picker, "_setHexColor", "FF8");
        Assert.Equal((40, 60, 2, 0xFFFF8000u), (modelbase.width, modelbase.length, modelbase.shape, modelbase.color));
        Assert.Equal((40, 0xFFFF8000u), (_parsed.Get<int>("_modelBaseWidth"), _parsed.Get<uint>("_modelBaseColor")));
        Assert.Equal("FF8000", picker.Get<string>("_hexColor"));

        // Each setter is its own undo step, so the first undo reverts only the colour, to opaque
        // black 0xFF000000, and keeps shape 2.
        Undo();
        Assert.Equal((2, 0xFF000000u), (modelbase.shape, modelbase.color));
        Assert.Equal("000000", picker.Get<string>("_hexColor"));
        // The remaining three undos revert shape, length and width to the defaults 25, 25 and 0.
        Undo(); Undo(); Undo();
        Assert.Equal((25, 25, 0), (modelbase.width, modelbase.length, modelbase.shape));
        Redo();
        Assert.Equal(40, modelbase.width);
    }

    [Fact]
    public void APieceAndItsLayerAreColouredAndALayerVariantPickedWithUndo()
    {
        OpenWith(0);
        var piece = Pieces[0];
        var body = Holder(0).GetChild(0);
        // A layer named Armor with two variants, the second one hidden.
        var armor = new GameObject("Armor").transform; // the piece's layer with its variants, as in its asset
        armor.SetParent(body, false);
        new GameObject("Armor_1").transform.SetParent(armor, false);
        var second = new GameObject("Armor_2");
        second.transform.SetParent(armor, false);
        second.SetActive(false);
        Select(0);
        var group = _binder.Get<PaginationModel>("_coloringGroup");
        // The piece offers two colouring groups; index 1 is the one that colours the Armor layer.
        Assert.Equal(2, group.NamesList.Count);

        // Group 0 colours the piece itself, so red sets cr 1, cg 0 and cb 0.
        Invoke(_binder, "_setPieceColor", Color.red);
        Assert.Equal((1f, 0f, 0f), (piece.cr, piece.cg, piece.cb));
        Assert.Equal(Color.red, body.GetComponent<ColorMultiplier>().color);
        group.SetValue(1);
        Invoke(_binder, "_onColoringGroupChange");
        // The release ends the undo group, keeping the red step apart from the layer changes that
        // follow.
        MouseUp();
        Invoke(_binder, "_setPieceColor", Color.blue);
        Invoke(_binder, "_setPieceHue", 0.5f);
        var layer = Assert.Single(piece.layers);
        // Colouring through the group adds one layer record, named Armor, that holds the blue
        // colour and hue 0.5.
        Assert.Equal(("Armor", 0f, 1f, 0.5f), (layer.n, layer.cr, layer.cb, layer.ch));
        Assert.Equal(Color.blue, armor.GetComponent<ColorMultiplier>().color);
        var variants = _binder.Get<System.Collections.Generic.IList<PaginationModel>>("_paginationPieces");
        // Value 2 picks Armor_2; that variant is shown and the first one hidden.
        variants[0].CurrentValue = 2;
        Invoke(_binder, "_paginationPieceChange", variants[0]);
        Assert.Equal(("Armor_2", true, false), (layer.i, second.activeSelf, armor.GetChild(0).gameObject.activeSelf));

        // With no release between them, the layer's colour and hue are undone in one step, while
        // the piece keeps its red.
        Undo();
        Assert.Equal((1f, 1f, 0f, 1f), (layer.cr, layer.cb, layer.ch, piece.cr));
        // The next undo brings back the piece's original green and blue.
        Undo();
        Assert.Equal((1f, 1f), (piece.cg, piece.cb));
        Redo();
        Assert.Equal(0f, piece.cg);
    }

    [Fact]
    public void UndoingTheColourOfALayerGroupRestoresEachLayer()
    {
        OpenWith(0);
        var piece = Pieces[0];
        var body = Holder(0).GetChild(0);
        // Two layers of one colouring group with different red values, 0.2 and 0.8.
        foreach (var n in new[] { "Tattoo_1", "Tattoo_2" }) // one colouring group of two layers, as in the piece's asset
        {
            new GameObject(n).transform.SetParent(body, false);
            piece.layers.Add(new LayerNameIndexColor { n = n, cr = n == "Tattoo_1" ? 0.2f : 0.8f });
        }
        Select(0);
        _binder.Get<PaginationModel>("_coloringGroup").SetValue(1);
        Invoke(_binder, "_onColoringGroupChange");
        // Blue is written to both layers, so both reds become 0.
        Invoke(_binder, "_setPieceColor", Color.blue);
        Assert.Equal((0f, 0f), (piece.layers[0].cr, piece.layers[1].cr));

        Undo();
        // Undo restores each layer's own value and not a shared one, and the display follows.
        Assert.Equal((0.2f, 0.8f), (piece.layers[0].cr, piece.layers[1].cr));
        Assert.Equal(0.2f, body.Find("Tattoo_1").GetComponent<ColorMultiplier>().color.r);
    }

    [Fact]
    public void SavingIsRefusedWithoutPiecesOrName()
    {
        Open();
        AddPieces(3);
        Select(0);
        Invoke(_binder, "_removeSelectedPiecesRequest");
        // Saving is refused while the model has no pieces.
        Invoke(_binder, "_save");
        Assert.Equal(Words.pleaseAddModelPieces.Localize(), Prompts.Last().Message);
        Undo();
        // After the undo restores the piece, an empty name is refused next.
        _model.name = "";
        Invoke(_binder, "_save");
        Assert.Equal(Words.pleaseEnterAName.Localize(), Prompts.Last().Message);
        // Neither refusal may reach the backend; RunUntil is expected to give up after 0.5
        // seconds.
        Assert.False(RunUntil(() => Last("Model", "save") != null, 0.5));
    }

    // The armies screen on the user's own army (with the given number of models).
    private Game.Popups.EditArmy.ArmiesVM MyArmy(int models)
    {
        Ready();
        var army = AddArmy("Mine", Me.id, models: models);
        var armies = Add<Game.Popups.EditArmy.ArmiesVM>();
        Invoke(armies, "SetCategory", Game.Popups.EditArmy.Category.Mine);
        // Waits until the Mine category has loaded this army, whose models the saves and deletes
        // below update.
        Assert.True(RunUntil(() => armies.Get<ArmyDataModel>("LoadedArmy")?.id == army.id));
        return armies;
    }

    [Fact]
    public void ASavedModelIsPostedWithItsImageAndCodeAndJoinsTheArmiesScreen()
    {
        var armies = MyArmy(1);
        var army = armies.Get<ArmyDataModel>("LoadedArmy");
        Open(new ModelDataModel { user_id = Me.id, army_id = army.id, name = "Knight" });
        AddPieces(3);
        Invoke(_binder, "_save");

        // The saved model is appended to the army shown on the armies screen.
        Assert.True(RunUntil(() => army.models.Length == 2));
        var saved = army.models[1];
        Assert.True(saved.id > 0);
        Assert.Equal(("Knight", 3), (saved.name, saved.parsedCode.modelPiecePositions.Single().id));
        var call = Last("Model", "save");
        // The tags carry the filenames of the pieces, here "sword" for id 3.
        Assert.Equal("sword", (string)call.Parameters["tags"]);
        // The image is sent as base64, and its first bytes are the PNG signature.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, System.Convert.FromBase64String((string)call.Parameters["image"]).Take(4));
        Assert.NotNull(Backend.Store.FindModel(saved.id).Image);
    }

    [Fact]
    public void AModelIsDeletedAfterTheConfirmation()
    {
        var armies = MyArmy(2);
        var army = armies.Get<ArmyDataModel>("LoadedArmy");
        var model = army.models[0];
        Open(model);
        // Deletion asks for confirmation first, so the army still has two models until Yes.
        Invoke(_binder, "_delete");
        Assert.Equal(2, army.models.Length);
        Yes();

        Assert.NotEqual(model.id, Assert.Single(army.models).id);
        Assert.True(RunUntil(() => Backend.Store.FindModel(model.id) == null));
    }

    [Fact]
    public void ANewModelOpensTheEditorUntilTheArmyHoldsMaxModelsPerArmy()
    {
        // The limit is lowered to two models per army.
        Backend.Store.SetGameConfig("max_models_per_army", "2");
        var armies = MyArmy(1);
        var army = armies.Get<ArmyDataModel>("LoadedArmy");
        // The army id is fed to the opener through a serialized IntVM.
        var armyId = Add<IntVM>(("_serializedValue", true), ("_value", army.id));
        var opener = Add<CreateNewEditModelBinder>(("_armyId", Obs(armyId, "_model")), ("_popupAssetSource", new AssetSource("EditModelPopup.prefab", "popups")));
        Engine.Frame();
        var popups = Locator.Get<IPopupsStackService>().Model;

        Invoke(opener, "_openModelEditor");
        // Opening pushes one popup whose content is a new model for this army and user.
        var popup = Assert.Single(popups.Popups);
        var model = Assert.IsType<ModelDataModel>(popup.ContentModel);
        Assert.Equal((army.id, Me.id), (model.army_id, model.user_id));
        model.name = "Knight";
        Open(model);
        AddPieces(3);
        Invoke(_binder, "_save");
        Assert.True(RunUntil(() => army.models.Length == 2));
        // The popup is disposed here so that the next attempt starts from an empty stack.
        Locator.Get<IPopupsStackService>().SetState(popup, PopupModel.States.Disposed); // the editor closed once saved
        Invoke(opener, "_openModelEditor");
        // With two models the army is full, so the opener shows a prompt and pushes no popup.
        Assert.Equal(Words.TOO_MANY_MODELS.Localize(), Prompts.Last().Message);
        Assert.Empty(popups.Popups);

        // Deleting one model makes room, so the editor opens again.
        Invoke(_vm, "SetEditingModel", army.models[0]);
        Invoke(_binder, "_delete");
        Yes();
        Invoke(opener, "_openModelEditor");
        Assert.Single(popups.Popups);
    }
}
