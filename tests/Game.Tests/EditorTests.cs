/*
 * Drives the game through the test host to check the level editor from end to end: buying it on
 * the main screen, naming and opening a new level, and listing, playing, editing and deleting
 * saved custom levels. It also covers placing, dragging, scaling, rotating, cloning and saving
 * items in the editor. Each test first prepares coins, records or level files, then reaches a
 * screen through ToCustomLevels or ToNewLevel. From there it issues scripted commands through Do
 * and reads the outcome from Screen, from scene objects and from the files under Levels.
 * SavedLevel writes files through CustomLevelsManager before any scene loads, so the list screen
 * finds them when it opens.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The level editor's purchase, the custom levels screen and the editor itself. The editor's camera
/// starts where a new level puts it, (-2, -3) with orthographic size 14, so 360 screen pixels are 14 world units
/// and the screen's centre (640, 360) is (-2, -3).
/// </summary>
public class EditorTests : GameTest
{
    /// <summary>
    /// The folder where custom levels are kept as &lt;name&gt;.lvl files. Tests look at it directly
    /// to see what a save, rename or delete left on disk.
    /// </summary>
    private static string Levels => Path.Combine(Application.persistentDataPath, "CustomLevels");

    /// <summary>
    /// Item clones carry Unity's "(Clone)" suffix, so callers pass names such as "Block(Clone)".
    /// </summary>
    private static Transform Item(string name) => Commands.Find(name).transform;

    /// <summary>Clicks a button that a list tile holds (the tiles' buttons share their names).</summary>
    private static void Press(Component tile, string button)
    {
        // The button is read from the tile's own private field through Wiring.Get. A click by name
        // could land on another tile, since every tile's buttons share the same names.
        var go = ((Component)Wiring.Get(tile, button)).gameObject;
        // Down, one host step, then up, which is a press on that very object; the one-second run
        // lets the dialog or scene change that follows settle before the test looks.
        Host.PointerDown(go);
        Host.Step();
        Host.PointerUp(go);
        Host.Run(1f);
    }

    /// <summary>
    /// Dragged, scaled and rotated values come from float arithmetic, so they are compared within
    /// 0.01 rather than exactly.
    /// </summary>
    private static void Near(Vector3 expected, Vector3 actual) =>
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, $"expected {expected}, got {actual}");

    /// <summary>A level file as the editor saves it: one saw, a preview picture.</summary>
    private static void SavedLevel(string name, bool valid = true)
    {
        // The preview is a small 8×6 PNG, and the level holds a single saw at (4, 2, 0) with speed
        // 3; the edit test expects exactly these values back in the editor.
        var level = new CustomLevel(name);
        level.Update(name, new Texture2D(8, 6).EncodeToPNG());
        level.LevelItemsInfo.Add(new LevelItemInfo("Saw", new Vector3(4, 2, 0), Vector3.zero, Vector3.one, 3, true));
        // An invalid level is still listed, but with its button disabled and the _invalid mark
        // shown, as the list test checks for Bog.
        level.IsValid = valid;
        // The save must succeed, or the tests that follow would run against a list without this
        // level.
        Assert.True(CustomLevelsManager.SaveLevel(level));
    }

    private static void ToCustomLevels()
    {
        // Owning the editor makes the editor button open the custom levels screen at once instead
        // of offering the purchase.
        App.UserData.SetAndSaveItemBuyStatus("Level Editor", true);
        StartToMenu();
        Do("click editorButton", "wait 1");
    }

    private static void ToNewLevel(string name)
    {
        ToCustomLevels();
        // The three-second wait covers the LevelEditor scene load that the assertion then
        // requires.
        Do("click newCustomLevelButton", "wait 1", "type " + name, "click okButton", "wait 3");
        Assert.Equal("LevelEditor", Host.ActiveScene);
    }

    [Fact]
    public void LevelEditorIsBoughtOnTheMainScreenAndThenOpensTheCustomLevels()
    {
        // 150000 coins is above the 100000 price shown on the lock, so the purchase is offered and
        // leaves 50000.
        App.UserData.Coins.SetAndSave(150000);
        StartToMenu();
        Assert.Equal("100000", Commands.Find("editorLockCoinsText").GetComponent<Text>().text);
        Do("click editorButton", "wait 1");
        Assert.Contains("Buy LEVEL EDITOR?", Screen);
        Do("click okButton", "wait 1");
        Assert.Equal(50000, App.UserData.Coins.Value);
        // The balance is checked in PlayerPrefs as well as in memory, so the purchase must be
        // saved and not only applied.
        Assert.Equal(50000, PlayerPrefs.GetInt("Coins"));
        Assert.True(App.UserData.GetItemBuyStatus("Level Editor"));
        // Once the editor is owned, the lock overlay on the main screen is hidden.
        Assert.False(((GameObject)Wiring.Get(Object.FindObjectOfType<MainScreen>(), "_editorLock")).activeSelf);

        // A second click goes straight to the custom levels and charges nothing more.
        Do("click editorButton", "wait 1");
        Assert.Contains("[newCustomLevelButton]", Screen);
        Assert.Equal(50000, App.UserData.Coins.Value);
    }

    [Fact]
    public void LevelEditorIsNotSoldBelowItsPriceNorOnCancel()
    {
        // One coin short of the price: the button shows as disabled, and a click opens no dialog.
        App.UserData.Coins.SetAndSave(99999);
        StartToMenu();
        Assert.Contains("[editorButton] editorButton (disabled)", Screen);
        Do("click editorButton", "wait 1");
        Assert.DoesNotContain("Buy", Screen);
        Assert.Equal(99999, App.UserData.Coins.Value);

        App.UserData.Coins.SetAndSave(100000);
        // With exactly the price, the button is tried again after a trip to the play screen and
        // back; cancelling the dialog must neither charge nor mark the editor bought.
        Do("click playButton", "wait 1", "click backButton", "wait 1");
        Do("click editorButton", "wait 1", "click cancelButton", "wait 1");
        Assert.Equal(100000, App.UserData.Coins.Value);
        Assert.False(App.UserData.GetItemBuyStatus("Level Editor"));
        Do("click editorButton", "wait 1");
        Assert.Contains("Buy LEVEL EDITOR?", Screen);
        Assert.DoesNotContain("[newCustomLevelButton]", Screen);
    }

    [Fact]
    public void NewLevelNameDialogRefusesEmptyAndTakenNamesAndOpensTheEditor()
    {
        // Hill exists on disk, so the name check has a level to collide with.
        SavedLevel("Hill");
        ToCustomLevels();
        // Confirming with nothing typed gives the empty-name error, and its OK returns to the name
        // prompt rather than closing it.
        Do("click newCustomLevelButton", "wait 1", "click okButton", "wait 1");
        Assert.Contains("The level name can't be empty.", Screen);
        Do("click okButton", "wait 1");
        Assert.Contains("Enter the level name:", Screen);

        // "Hill!" collides with Hill, so the check compares the name with the '!' dropped, while
        // the message still quotes the typed text.
        Do("type Hill!", "click okButton", "wait 1");
        Assert.Contains("A level named \"Hill!\" already exists.", Screen);
        Do("click okButton", "wait 1");
        Assert.Contains("Enter the level name:", Screen);
        // Cancelling the prompt stays on the menu and opens nothing.
        Do("click cancelButton", "wait 1");
        Assert.Equal("Menu", Host.ActiveScene);
        Assert.DoesNotContain("Enter the level name:", Screen);

        Do("click newCustomLevelButton", "wait 1", "type My level #2", "click okButton", "wait 3");
        Assert.Equal("LevelEditor", Host.ActiveScene);
        // The '#' is dropped from the typed name as well, so "My level #2" becomes "My level 2".
        Assert.Equal("My level 2", App.CustomLevel.Name);
        // The camera stands at the new-level position, with z -100 behind the items at z 0.
        Assert.Equal(new Vector3(-2, -3, -100), Camera.main.transform.position);
        Assert.Equal(14, Camera.main.orthographicSize);
        // Only Hill's file is there: opening a new level writes nothing until the editor saves.
        Assert.Single(Directory.GetFiles(Levels));
    }

    [Fact]
    public void CustomLevelsAreListedPlayedEditedAndDeleted()
    {
        SavedLevel("Hill");
        SavedLevel("Lake");
        SavedLevel("Bog", false);
        // Records are keyed "Custom" + name, so deleting Lake must also remove the PlayerPrefs key
        // "CustomLake Record".
        App.UserData.SetAndSaveLevelRecord("CustomLake", 700);
        ToCustomLevels();
        var tiles = Object.FindObjectsOfType<CustomLevelScrollElement>();
        // Tiles show the name in capitals; their order is not what is being checked, hence the
        // sort.
        Assert.Equal(new[] { "BOG", "HILL", "LAKE" }, tiles.Select(t => t.Text).OrderBy(t => t));
        Assert.DoesNotContain("| 0", Screen); // an owned custom level shows no price
        var bog = tiles.Single(t => t.Name == "Bog");
        Assert.False(bog.Button.interactable);
        Assert.True(((GameObject)Wiring.Get(bog, "_invalid")).activeSelf);

        // Clicking the disabled Bog tile does nothing, and the menu stays.
        Do("click BOG", "wait 1");
        Assert.Equal("Menu", Host.ActiveScene);
        var lake = tiles.Single(t => t.Name == "Lake");
        // Delete asks first, and cancelling keeps Lake.lvl.
        Press(lake, "_deleteButton");
        Assert.Contains("Delete the level \"Lake\"?", Screen);
        Do("click cancelButton", "wait 1");
        Assert.True(File.Exists(Path.Combine(Levels, "Lake.lvl")));
        Press(lake, "_deleteButton");
        Do("click okButton", "wait 1");
        // Unity's overloaded equality makes a destroyed tile compare equal to null, so this proves
        // the tile was removed.
        Assert.True(lake == null);
        Assert.False(File.Exists(Path.Combine(Levels, "Lake.lvl")));
        Assert.False(PlayerPrefs.HasKey("CustomLake Record"));
        // The level also drops out of the in-memory list, not only out of the folder.
        Assert.DoesNotContain(App.CustomLevels, l => l.Name == "Lake");

        Press(tiles.Single(t => t.Name == "Hill"), "_editButton");
        Host.Run(3f);
        Assert.Equal("LevelEditor", Host.ActiveScene);
        Assert.Equal("Hill", App.CustomLevel.Name);
        // The saw is rebuilt from the file with the position and speed that SavedLevel wrote.
        var saw = Item("Saw(Clone)").GetComponent<LevelItem>();
        Assert.Equal(new Vector3(4, 2, 0), saw.transform.position);
        Assert.Equal(3, saw.CurrentSpeed);

        // Exit and OK leave the editor for the menu; the four-second wait covers the save and the
        // scene load.
        Do("click levelEditorOptionsButton", "wait 1", "click exitButton", "wait 1", "click okButton", "wait 4");
        // Clicking a valid tile plays it: the Game scene runs under the level name "Custom", and
        // the level is built under an object named "Custom" + its name.
        Do("click editorButton", "wait 1", "click HILL", "wait 3");
        Assert.Equal("Game", Host.ActiveScene);
        Assert.Equal("Custom", App.CurrentLevelName);
        Assert.Equal("Hill", App.CustomLevel.Name);
        Assert.NotNull(GameObject.Find("CustomHill"));
    }

    [Fact]
    public void EditorPlacesMovesScalesRotatesAndSavesALevelThatTheListShowsWithItsPreview()
    {
        ToNewLevel("Lvl");
        // A new item appears at the camera's centre, (-2, -3), with z 0. It is selected at once,
        // which shows the selection and clone buttons; a block has no slider.
        Do("click BLOCK", "wait 0.1");
        var block = Item("Block(Clone)");
        Near(new Vector3(-2, -3, 0), block.position);
        Assert.Contains("[selectedButton]", Screen);
        Assert.Contains("[cloneButton]", Screen);
        Assert.DoesNotContain("sliderText", Screen);

        // Dragging 360 pixels right from the screen's centre moves the block 14 world units, from
        // x -2 to 12.
        Do("move 640 360", "down selectedButton", "move 1000 360", "wait 0.1", "up selectedButton");
        Near(new Vector3(12, -3, 0), block.position);
        // Dragging the right scaler 180 pixels, that is 7 units, grows the x scale by 7 to 9. It
        // moves the centre by half of that, 3.5, to 15.5, so the left edge stays at 11.
        Do("down scalerRButton", "move 1180 360", "wait 0.1", "up scalerRButton");
        Near(new Vector3(9, 2, 1), block.localScale);
        Near(new Vector3(15.5f, -3, 0), block.position);
        // (1090, 360) is the block's centre on screen: 640 + (15.5 + 2) × 360 / 14 = 1090.
        // Dragging the rotator straight above it turns the block to 90 degrees.
        Do("move 1090 360", "down rotatorButton", "move 1090 560", "wait 0.1", "up rotatorButton");
        Near(new Vector3(0, 0, 90), block.eulerAngles);
        Do("down snapRotatorButton", "move 1290 460", "wait 0.1", "up snapRotatorButton");
        Near(new Vector3(0, 0, 15), block.eulerAngles);

        Do("click SAW", "wait 0.1");
        var saw = Item("Saw(Clone)").GetComponent<LevelItem>();
        // A saw gets a speed slider that starts at 5.
        Assert.Contains("sliderText: SPEED: 5", Screen);
        // -7.6 is stored as -7, cut toward zero, and the saw's RotateSpeed then reads 840.
        Do("slide slider -7.6");
        Assert.Equal(-7, saw.CurrentSpeed);
        Assert.Equal(840f, saw.GetComponentInChildren<Saw>().RotateSpeed);
        Assert.Contains("sliderText: SPEED: -7", Screen);

        // Outside scrollZone, the click on the block does not change the selection, so the saw's
        // slider is still shown. Once the pointer enters scrollZone, the block is selected and can
        // be cloned.
        Do("click Block(Clone)", "wait 0.1");
        Assert.Contains("sliderText", Screen);
        Do("enter scrollZone", "click Block(Clone)", "wait 0.1", "click cloneButton", "wait 0.1");
        var clone = Object.FindObjectsOfType<LevelItem>().Single(i => i.Name == "Block" && i.transform != block);
        // The clone is offset by (1, 1) from the block at (15.5, -3) and keeps its rotation and
        // scale.
        Near(new Vector3(16.5f, -2, 0), clone.transform.position);
        Near(block.eulerAngles, clone.transform.eulerAngles);
        Near(block.localScale, clone.transform.localScale);
        // Delete removes the selected clone; the destroyed object then converts to false, and the
        // selection buttons go away.
        Do("click deleteButton", "wait 0.1");
        Assert.False(clone);
        Assert.DoesNotContain("[selectedButton]", Screen);

        // The wheel inside scrollZone zooms in by lowering the orthographic size.
        Do("enter scrollZone", "wheel 1");
        Assert.True(Camera.main.orthographicSize < 14);
        // The clear colour is noted now, to compare later with the first pixel of the saved
        // preview.
        var background = (Color32)Camera.main.backgroundColor;
        Do("click levelEditorOptionsButton", "wait 1");
        Assert.Contains("levelName: Lvl", Screen);
        // Rename drops the '!' just as the new-level dialog does.
        Do("click renameButton", "wait 1", "type Rock!", "click okButton", "wait 1");
        Assert.Contains("levelName: Rock", Screen);
        // Exit and OK save the level under its new name before the menu loads.
        Do("click exitButton", "wait 1", "click okButton", "wait 4");
        Assert.Equal("Menu", Host.ActiveScene);
        Assert.True(File.Exists(Path.Combine(Levels, "Rock.lvl")));
        var saved = App.CustomLevels.Single();
        Assert.Equal("Rock", saved.Name);
        Assert.True(saved.IsValid);
        Assert.Equal(new[] { "Block", "Saw" }, saved.LevelItemsInfo.Select(i => i.Name).OrderBy(n => n));
        Assert.Equal(-7, saved.LevelItemsInfo.Single(i => i.Name == "Saw").Speed);
        // The scale reaches the file as set by the scaler drag.
        Near(new Vector3(9, 2, 1), saved.LevelItemsInfo.Single(i => i.Name == "Block").Scale.ToVector3());

        Do("click editorButton", "wait 1");
        var tile = Object.FindObjectOfType<CustomLevelScrollElement>();
        Assert.Equal("ROCK", tile.Text);
        var preview = ((Image)Wiring.Get(tile, "_image")).sprite.texture;
        // The preview is stored at 480×360, whatever the screen size.
        Assert.Equal((480, 360), (preview.width, preview.height));
        Assert.Equal(background, (Color32)preview.GetPixels()[0]); // the camera's picture: its clear colour
    }

    [Fact]
    public void EditorRenameChecksOverlapsAndPlaySavingUnderTheNewName()
    {
        SavedLevel("Hill");
        App.UserData.SetAndSaveLevelRecord("CustomHill", 900);
        // A save under a new name that fails keeps the level's file and record under the old name.
        ToCustomLevels();
        // Hill is the only tile, so the bare "click editButton" reaches it.
        Do("click editButton", "wait 3", "click levelEditorOptionsButton", "wait 1", "click renameButton", "wait 1", "type Mesa", "click okButton", "wait 1");
        // A directory named Mesa.lvl takes the file's path, so writing Mesa.lvl fails.
        var full = Directory.CreateDirectory(Path.Combine(Levels, "Mesa.lvl"));
        Do("click exitButton", "wait 1", "click okButton", "wait 4");
        // The failed save leaves Hill's file and record in place and is reported as a lack of
        // memory.
        Assert.True(File.Exists(Path.Combine(Levels, "Hill.lvl")));
        Assert.Equal(900, App.UserData.GetLevelRecord("CustomHill"));
        Assert.Contains("Not enough memory to save.", Screen);
        Do("click okButton", "wait 1");
        // The blocking directory is removed, so the later save under Mesa can succeed.
        full.Delete();

        ToCustomLevels();
        // A crate is placed next to Hill's saw, ready for an overlap.
        Do("click editButton", "wait 3", "click CRATE", "wait 0.1");
        var crate = Commands.Find("Crate(Clone)");
        // An overlap between the two items marks the crate as intersected and disables play in the
        // options.
        Do("touch Crate(Clone) Saw(Clone)", "wait 0.1", "click levelEditorOptionsButton", "wait 1");
        Assert.Contains("[playButton] playButton (disabled)", Screen);
        Assert.True(crate.GetComponent<LevelItem>().IsIntersected);

        Do("click levelEditorOptionsButton", "wait 1");
        // The overlap's exit clears the mark, and play becomes available again.
        Do("touch Crate(Clone) Saw(Clone) exit", "wait 0.1", "click levelEditorOptionsButton", "wait 1");
        Assert.Contains("[playButton] playButton", Screen);
        Assert.DoesNotContain("(disabled)", Screen);
        // A deleted item sends no exit: the overlap ends with it.
        Do("click levelEditorOptionsButton", "wait 1", "touch Crate(Clone) Saw(Clone)", "enter scrollZone", "click Saw(Clone)", "wait 0.1",
            "click deleteButton", "wait 0.1");
        Assert.False(crate.GetComponent<LevelItem>().IsIntersected);
        // Rename applies the same empty-name and taken-name checks as a new level.
        Do("click levelEditorOptionsButton", "wait 1", "click renameButton", "wait 1", "click okButton", "wait 1");
        Assert.Contains("The level name can't be empty.", Screen);
        Do("click okButton", "wait 1", "type Hill", "click okButton", "wait 1");
        Assert.Contains("A level named \"Hill\" already exists.", Screen);
        Do("click okButton", "wait 1", "type Mesa", "click okButton", "wait 1");
        Assert.Contains("levelName: Mesa", Screen);

        // Play saves under the new name first: Hill.lvl is gone, Mesa.lvl is written, and the
        // record moves from "CustomHill" to "CustomMesa".
        Do("click playButton", "wait 3");
        Assert.Equal("Game", Host.ActiveScene);
        Assert.False(File.Exists(Path.Combine(Levels, "Hill.lvl")));
        Assert.True(File.Exists(Path.Combine(Levels, "Mesa.lvl")));
        Assert.Equal(900, App.UserData.GetLevelRecord("CustomMesa"));
        Assert.False(PlayerPrefs.HasKey("CustomHill Record"));
        Assert.NotNull(GameObject.Find("CustomMesa"));
        // A level without ground: a typed contact names the other object.
        Assert.Equal("no ground: name the other object", Assert.Throws<ArgumentException>(() => Do("hit head 20")).Message);
    }
}
