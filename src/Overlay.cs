/*
 * Builds and runs an in-game overlay on a screen-space canvas. The overlay has a menu toggle
 * button, configurable on-screen macro buttons, a paged tile menu for running, picking and
 * deleting macros, and an editor window for creating or changing one. Init must supply the
 * settings first. After that, Second is called with the in-game state: it builds everything lazily
 * once a font is found, then shows or hides the root. Frame is called every frame with the
 * keyboard and handles key recording, the edit-mode tooltip and dragging the window. The menu and
 * the editor share one corner position, _winPos, which Place clamps to the canvas and a drag saves
 * to a text file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Logging;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CommandBinds;

public static class Overlay
{
    /// <summary>
    /// Settings handed over by Init; every build and refresh reads it, so Init must run before the
    /// first Second call that builds.
    /// </summary>
    static Settings _cfg;
    /// <summary>
    /// Root of the whole overlay; it stays null until Build, and Visible, WindowOpen and Frame all
    /// test it before touching anything else.
    /// </summary>
    static GameObject _root;
    static RectTransform _canvas;
    static Canvas _canvasComp;

    public static void Init(Settings cfg) => _cfg = cfg;

    // ==================== IN-GAME LIFECYCLE ====================

    public static void Second(bool inGame)
    {
        // Building is lazy: nothing is created until the player is in game and Ui.FindFont
        // succeeds, and after that later calls only toggle the root.
        if (_root == null)
        {
            if (!inGame || !Ui.FindFont()) return;
            Build();
        }
        if (_root.activeSelf != inGame) _root.SetActive(inGame);
        // Leaving the game also cancels any key recording still in progress.
        if (!inGame) KeyCombo.Cancel();
    }

    public static bool Visible => _root != null && _root.activeSelf;
    /// <summary>
    /// Visible is checked first so _menu and _editor, which only Build creates, are never read
    /// while null.
    /// </summary>
    public static bool WindowOpen => Visible && (_menu.gameObject.activeSelf || _editor.gameObject.activeSelf);

    // ==================== BUILD ====================

    static void Build()
    {
        _root = new GameObject("CommandBindsOverlay");
        // The root survives scene loads; Second hides it rather than letting it be destroyed
        // outside the game.
        UnityEngine.Object.DontDestroyOnLoad(_root);
        _canvas = _root.AddComponent<RectTransform>();
        _canvasComp = _root.AddComponent<Canvas>();
        _canvasComp.renderMode = RenderMode.ScreenSpaceOverlay;
        _canvasComp.sortingOrder = 500; // always on top
        var scaler = _root.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        // With ScaleWithScreenSize and a 1920x1080 reference, every layout number in this file is
        // in reference units, and a match of 0.5 blends width and height scaling.
        scaler.referenceResolution = new Vector2(1920f, 1080f);
        scaler.matchWidthOrHeight = 0.5f;
        _root.AddComponent<GraphicRaycaster>();   // clicks

        // The position is loaded before the windows exist; Place applies it each time a window is
        // shown.
        LoadWindowPos();
        BuildScreenButtons();
        BuildMenu();
        BuildEditor();
        Plugin.L.LogInfo($"[ui] built: {_cfg.Buttons.Count} on-screen button(s)");
    }

    /// <summary>
    /// One entry per configured screen button, filled once by BuildScreenButtons and reread by
    /// every RefreshScreenButtons.
    /// </summary>
    static readonly List<(Settings.Place place, RectTransform rect, TextMeshProUGUI label)> _screen = new();

    static void BuildScreenButtons()
    {
        var menu = _cfg.MenuButton;
        var btn = Ui.Anchored(Ui.Rect(_canvas, "MenuButton"), menu.Anchor, menu.X, menu.Y, menu.Width, menu.Height);
        Ui.Box(btn, Ui.Back, Ui.Border);
        // Font size is capped at 18: a 40-high button gives 22 and is capped to 18, while a
        // 24-high button gets 13.2.
        Ui.Label(btn, string.IsNullOrEmpty(menu.Text) ? Text.T("Меню макросов", "Macros") : menu.Text,
            Math.Min(18f, menu.Height * 0.55f), Ui.TextColor);
        Ui.Button(btn, ToggleMenu);

        foreach (var place in _cfg.Buttons)
        {
            var rect = Ui.Anchored(Ui.Rect(_canvas, "Bind_" + place.Id), place.Anchor, place.X, place.Y, place.Width, place.Height);
            Ui.Box(rect, Ui.Back, Ui.Border);
            var label = Ui.Label(rect, "", Math.Min(24f, place.Height * 0.45f), Ui.Dim);
            label.margin = new Vector4(3f, 0f, 3f, 0f);
            var id = place.Id;
            // The macro is looked up at click time, so a click follows whichever macro holds this
            // id at that moment; null means none does and the click does nothing.
            Ui.Button(rect, () => { var m = Macros.OnButton(id); if (m != null) Plugin.Run(m); });
            _screen.Add((place, rect, label));
        }
        RefreshScreenButtons();
    }

    static void RefreshScreenButtons()
    {
        foreach (var (place, rect, label) in _screen)
        {
            var m = Macros.OnButton(place.Id);
            // A button is hidden only when no macro uses it and HideEmptyButtons is set.
            rect.gameObject.SetActive(m != null || !_cfg.HideEmptyButtons);
            // Label precedence: the macro's name, else the place's configured Text, else its raw
            // id.
            label.text = m?.Name ?? (string.IsNullOrEmpty(place.Text) ? place.Id : place.Text);
            label.color = m != null ? Ui.ParseColor(m.Color) : Ui.Dim;
        }
    }

    // ==================== WINDOW POSITION (menu and editor share one spot) ====================

    static Vector2 _winPos; // the window corner (px, up)

    /// <summary>
    /// Position file in the BepInEx config folder, separate from the main settings.
    /// </summary>
    static string WindowFile => System.IO.Path.Combine(Paths.ConfigPath, "CommandBinds.window.txt");

    static void LoadWindowPos()
    {
        // The configured position is the default; the file overrides it only when RememberPosition
        // is on and the file exists.
        _winPos = new Vector2(_cfg.Window.X, _cfg.Window.Y);
        try
        {
            if (!_cfg.Window.RememberPosition || !System.IO.File.Exists(WindowFile)) return;
            // Expects two invariant-culture numbers split by a space, as SaveWindowPos writes
            // them; both are parsed before assigning, so a bad or short file leaves the configured
            // position in place.
            var p = System.IO.File.ReadAllText(WindowFile).Split(' ');
            _winPos = new Vector2(float.Parse(p[0], System.Globalization.CultureInfo.InvariantCulture),
                                  float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture));
        }
        catch { }
    }

    static void SaveWindowPos()
    {
        if (!_cfg.Window.RememberPosition) return;
        try
        {
            // Coordinates are rounded to whole units with the "0" format.
            System.IO.File.WriteAllText(WindowFile,
                $"{_winPos.x.ToString("0", System.Globalization.CultureInfo.InvariantCulture)} " +
                $"{_winPos.y.ToString("0", System.Globalization.CultureInfo.InvariantCulture)}");
        }
        catch (Exception ex) { Plugin.L.LogError($"window position not saved: {ex.Message}"); }
    }

    // Keep the window on screen
    static void Place(RectTransform win)
    {
        // Sizes are in canvas units, and the window's uniform scale is taken from localScale.x.
        var s = _canvas.rect.size;
        var size = win.sizeDelta * win.localScale.x;
        // For example, on a 1920-wide canvas a 400-wide window at scale 1.5 is 600 wide, so x is
        // clamped to 0..1320; Max(0, ...) pins an oversized window to 0 instead of giving an
        // inverted range.
        _winPos.x = Mathf.Clamp(_winPos.x, 0f, Mathf.Max(0f, s.x - size.x));
        _winPos.y = Mathf.Clamp(_winPos.y, 0f, Mathf.Max(0f, s.y - size.y));
        // The clamped value is written back into _winPos, so the position that gets saved is
        // always an on-screen one.
        win.anchoredPosition = _winPos;
    }

    // Shared window shell
    static RectTransform Window(string name, float w, float h)
    {
        // Windows anchor bottom-left at 0,0 and get their real position later from Place.
        var win = Ui.Anchored(Ui.Rect(_canvas, name), "BottomLeft", 0f, 0f, w, h);
        win.localScale = Vector3.one * _cfg.Window.Scale;   // apply settings scale
        Ui.Box(win, Ui.Back, Ui.Border);
        return win;
    }

    /// <summary>
    /// A blank or whitespace custom title falls back to the built-in one.
    /// </summary>
    static string Title(string custom, string standard) => string.IsNullOrWhiteSpace(custom) ? standard : custom;

    // ==================== MENU ====================

    static RectTransform _menu, _menuGrip, _grid, _editBox, _editTip, _actions;
    static Image _editFill;
    static TextMeshProUGUI _pageLabel, _deleteLabel;
    static GameObject _pager;
    static bool _editMode;                          // on = click tiles to edit them, off = to run them
    static Macro _selected;                         // macro picked in edit mode
    static int _page;
    static bool _confirmDelete;

    /// <summary>
    /// Tiles per page; a page holds Columns times Rows tiles.
    /// </summary>
    static int PerPage => _cfg.Menu.Columns * _cfg.Menu.Rows;

    static void BuildMenu()
    {
        var lay = _cfg.Menu;
        // For example, 4 columns of 80 with a gap of 6 give 4*80+3*6 = 338, and the window width
        // is then max(240, 20+338) = 358.
        float gridW = lay.Columns * lay.TileSize + (lay.Columns - 1) * lay.Gap;
        float gridH = lay.Rows * lay.TileSize + (lay.Rows - 1) * lay.Gap;
        float w = Math.Max(240f, Pad * 2 + gridW);
        // Height stacks the title header, the grid, an 8-unit gap, the action bar and the bottom
        // pad.
        float h = Header + gridH + 8f + Bar + Pad;
        _menu = Window("MacroMenu", w, h);

        // Title bar, close ✕ and edit mode
        Ui.TextButton(_menu, "X", w - 30f, 7f, 24f, 24f, Ui.Border, CloseAll, 16f);

        // The edit-mode toggle sits just left of the close button, at w-58 against w-30.
        _editBox = Ui.At(Ui.Rect(_menu, "Edit"), w - 58f, 7f, 24f, 24f);
        Ui.Box(_editBox, Ui.Field, Ui.Border);
        _editFill = Ui.Box(Ui.Fill(Ui.Rect(_editBox, "Fill"), 6f), Ui.Accent);
        // The fill must not catch raycasts, or it would swallow clicks meant for the toggle's
        // button underneath.
        _editFill.raycastTarget = false;
        // Switching edit mode either way drops any picked macro.
        Ui.Button(_editBox, () =>
        {
            _editMode = !_editMode;
            _selected = null;
            RefreshMenu();
        });

        // The 86-wide pager holds "<" at 0, the page label from 22 to 64, and ">" at 64.
        _pager = Ui.At(Ui.Rect(_menu, "Pager"), w - 150f, 7f, 86f, 24f).gameObject;
        Ui.TextButton(_pager.transform, "<", 0f, 0f, 22f, 24f, Ui.Border, () => Page(-1), 16f);
        Ui.TextButton(_pager.transform, ">", 64f, 0f, 22f, 24f, Ui.Border, () => Page(+1), 16f);
        _pageLabel = Ui.Label(Ui.At(Ui.Rect(_pager.transform, "Page"), 22f, 0f, 42f, 24f),
            "", 14f, Ui.Dim, TextAlignmentOptions.Center);

        // The title area doubles as the drag grip that Drag tests, and its width leaves room for
        // the pager and the two buttons on the right.
        _menuGrip = Ui.At(Ui.Rect(_menu, "Title"), Pad, 7f, w - 160f - Pad, 24f);
        Ui.Label(_menuGrip, Title(_cfg.Window.MenuTitle, Text.T("Макросы", "Macros")), 17f, Ui.TextColor, TextAlignmentOptions.Left);

        _editTip = Ui.At(Ui.Rect(_menu, "EditTip"), w - Row - 130f, -30f, 130f, 24f);   // sits above the pencil
        Ui.Box(_editTip, Ui.Back, Ui.Border, 1f).raycastTarget = false;
        Ui.Label(_editTip, Text.T("Редактирование", "Edit mode"), 14f, Ui.TextColor, TextAlignmentOptions.Center);
        _editTip.gameObject.SetActive(false);

        // The grid is centred horizontally, which matters when the 240 minimum width exceeds the
        // grid.
        _grid = Ui.At(Ui.Rect(_menu, "Grid"), (w - gridW) / 2f, Header, gridW, gridH);

        // Bottom row: Edit, Run and Delete for the picked macro
        float third = (w - Pad * 2 - 12f) / 3f;
        _actions = Ui.At(Ui.Rect(_menu, "Actions"), Pad, Header + gridH + 8f, w - Pad * 2, Bar);
        Ui.TextButton(_actions, Text.T("Изменить", "Edit"), 0f, 0f, third, Bar, Ui.Accent, () => { if (_selected != null) OpenEditor(_selected); });
        Ui.TextButton(_actions, Text.T("Активировать", "Run"), third + 6f, 0f, third, Bar, Ui.Accent, () => { if (_selected != null) Plugin.Run(_selected); });
        // Item2 of the returned pair is kept as the Delete label so RefreshMenu can switch it to
        // the confirmation text.
        _deleteLabel = Ui.TextButton(_actions, "", (third + 6f) * 2f, 0f, third, Bar, Ui.Accent, Delete).Item2;

        _menu.gameObject.SetActive(false);
    }

    /// <summary>
    /// Place runs before RefreshMenu so the window is clamped to the screen before its tiles are
    /// rebuilt.
    /// </summary>
    static void ShowMenu() { _menu.gameObject.SetActive(true); Place(_menu); RefreshMenu(); }

    static void ToggleMenu()
    {
        if (_editor.gameObject.activeSelf) CloseEditor();   // edit window open -> go back to menu
        else if (_menu.gameObject.activeSelf) CloseAll();
        else ShowMenu();
    }

    /// <summary>
    /// Only the edit mode and the pick are reset here; the delete confirmation is cleared by the
    /// next RefreshMenu, because _selected is null by then.
    /// </summary>
    public static void CloseAll()
    {
        KeyCombo.Cancel();
        _editor.gameObject.SetActive(false);
        _menu.gameObject.SetActive(false);
        _editMode = false;
        _selected = null;
    }

    // Turn the page
    static void Page(int delta) { _page += delta; RefreshMenu(); }

    // Delete the picked macro
    static void Delete()
    {
        if (_selected == null) return;
        if (!_confirmDelete)                        // first press asks, second one does it
        {
            _confirmDelete = true;
            RefreshMenu();
            return;
        }
        // The second press removes the macro and saves straight away; the RefreshMenu that follows
        // clears _confirmDelete because _selected is null.
        Macros.All.Remove(_selected);
        Macros.Save();
        _selected = null;
        RefreshMenu();
        RefreshScreenButtons();                     // might have been the row that a button points at
    }

    static void RefreshMenu()
    {
        if (_selected == null || !Macros.All.Contains(_selected))   // nothing picked, or deleted from inside the editor
        {
            _selected = null;
            _confirmDelete = false;
        }

        int cells = Macros.All.Count + 1;           // one more tile than there are macros, for "add"
        // Pages is the ceiling of cells over PerPage: with a 2x2 grid, 7 macros give 8 cells and 2
        // pages, while 8 macros give 9 cells and 3 pages.
        int pages = (cells + PerPage - 1) / PerPage;
        // Keeps the page valid after a page turn past either end or after a deletion shrinks the
        // list.
        _page = Math.Clamp(_page, 0, pages - 1);
        _pager.SetActive(pages > 1);                // one page of tiles -> no pager
        _pageLabel.text = $"{_page + 1}/{pages}";

        _editFill.enabled = _editMode;
        _actions.gameObject.SetActive(_editMode && _selected != null);
        _deleteLabel.text = _confirmDelete ? Text.T("Точно?", "Sure?") : Text.T("Удалить", "Delete");

        // Tiles are rebuilt from scratch on every refresh, so all old tiles are destroyed first.
        for (int i = _grid.childCount - 1; i >= 0; i--) UnityEngine.Object.Destroy(_grid.GetChild(i).gameObject);

        var lay = _cfg.Menu;
        for (int n = 0; n < PerPage; n++)
        {
            int at = _page * PerPage + n;
            if (at >= cells) break;                 // past the last macro of the last page
            // Tile n on the page goes to column n % Columns and row n / Columns; with 3 columns, n
            // = 4 is column 1, row 1.
            float x = (n % lay.Columns) * (lay.TileSize + lay.Gap);
            float y = (n / lay.Columns) * (lay.TileSize + lay.Gap);
            var cell = Ui.At(Ui.Rect(_grid, "Tile"), x, y, lay.TileSize, lay.TileSize);

            // The add tile takes index Count, so it always comes after the last macro, on the last
            // page.
            if (at == Macros.All.Count)             // the "add" tile
            {
                Ui.Box(cell, Ui.Field, Ui.Border);
                Ui.Label(cell, "+", lay.TileSize * 0.5f, Ui.TextColor, TextAlignmentOptions.Center);
                Ui.Button(cell, () => OpenEditor(null));
                continue;
            }

            var macro = Macros.All[at];
            bool picked = macro == _selected;
            // A picked tile gets a fill tinted toward the accent, an accent border and a thicker
            // outline of 3 instead of 2.
            Ui.Box(cell, picked ? Color.Lerp(Ui.Field, Ui.Accent, 0.35f) : Ui.Field,
                picked ? Ui.Accent : Ui.Border, picked ? 3 : 2);
            var name = Ui.Label(cell, macro.Name, lay.TileSize * 0.42f, Ui.ParseColor(macro.Color), TextAlignmentOptions.Center);
            name.margin = new Vector4(3f, 0f, 3f, 0f);  // side padding: a max-width name should not kiss the edge
            Ui.Button(cell, () => OnTile(macro));
        }
    }

    // Tile click: run it, or pick it in edit mode
    static void OnTile(Macro m)
    {
        if (!_editMode) { Plugin.Run(m); return; }      // game mode: tile runs the macro, editor untouched
        _selected = _selected == m ? null : m;          // picking another one drops the previous pick
        _confirmDelete = false;
        RefreshMenu();
    }

    // ==================== EDITOR ====================

    static RectTransform _editor, _editorGrip;
    /// <summary>
    /// One input per command slot, Plugin.MaxCommands in all, created once by BuildEditor.
    /// </summary>
    static readonly List<TMP_InputField> _commands = new();
    static TMP_InputField _name;
    static TextMeshProUGUI _keysLabel, _buttonLabel, _status;
    /// <summary>
    /// Each colour swatch's fill, its outline ring and the hex it stands for; RefreshEditor
    /// recolours the rings to mark the current pick.
    /// </summary>
    static readonly List<(Image fill, Outline ring, string color)> _swatches = new();
    static Macro _editing;                          // null = new one
    /// <summary>
    /// Working copy of the keys, so the edited macro is untouched until SaveEditor.
    /// </summary>
    static List<string> _keys = new();
    static string _button = "", _color;
    static float EW => _cfg.Window.EditorWidth;

    // Label column width
    const float LabelW = 112f;
    const float FieldX = 126f;
    const float Row = 34f;
    const float FontSize = 15f; // fields everywhere share this so a whole window reads as one

    static void BuildEditor()
    {
        // The rows below are laid out top-down: with 3 command slots, keysY = 112+102+4 = 218,
        // buttonY = 256, statusY = 292, and h = 292+36+4+30+10 = 372.
        float fieldW = EW - FieldX - Pad - 2f;          // the field spans the rest of the row
        float commandsY = 78f + Row;
        float keysY = commandsY + Plugin.MaxCommands * Row + 4f;
        float buttonY = keysY + Row + 4f;
        float statusY = buttonY + 36f;
        float h = statusY + 36f + 4f + 30f + Pad;

        _editor = Window("MacroEditor", EW, h);
        _editorGrip = Ui.At(Ui.Rect(_editor, "Title"), Pad + 2f, 7f, EW - 80f, 24f);
        Ui.Label(_editorGrip, Title(_cfg.Window.EditorTitle, Text.T("Макрос", "Macro")), 17f, Ui.TextColor,
            TextAlignmentOptions.Left);

        // Title bar: < back to the list, x close
        Ui.TextButton(_editor, "<", EW - 58f, 7f, 24f, 24f, Ui.Border, CloseEditor, 16f);
        Ui.TextButton(_editor, "X", EW - 30f, 7f, 24f, 24f, Ui.Border, CloseAll, 16f);

        // Name, max name length visible right next to it
        RowLabel(Text.T("Имя", "Name"), 40f, 30f);
        // The name field is short because names are limited to Macros.MaxName characters, and the
        // hint beside it shows that limit.
        _name = Ui.Input(_editor, FieldX, 40f, 70f, 30f, Macros.MaxName, "M1", FontSize);
        Ui.Label(Ui.At(Ui.Rect(_editor, "NameHint"), FieldX + 80f, 40f, fieldW - 80f, 30f),
            Text.T($"до {Macros.MaxName} символов", $"up to {Macros.MaxName} characters"), 13f, Ui.Dim, TextAlignmentOptions.Left);

        // name color swatches
        RowLabel(Text.T("Цвет имени", "Name color"), 78f, 24f);
        for (int i = 0; i < Palette.Colors.Length; i++)
        {
            string hex = Palette.Colors[i];
            var sw = Ui.At(Ui.Rect(_editor, "Color"), FieldX + i * 32f, 78f, 24f, 24f);
            var fill = Ui.Box(sw, Ui.ParseColor(hex), Ui.Back, 3f);  // thick border ring = picked one
            // hex is a fresh local on each pass, so each swatch's click sets its own colour.
            Ui.Button(sw, () => { _color = hex; RefreshEditor(); });
            _swatches.Add((fill, sw.GetComponent<Outline>(), hex));
        }

        // Commands
        for (int i = 0; i < Plugin.MaxCommands; i++)
        {
            float y = commandsY + i * Row;
            RowLabel(Text.T($"Команда {i + 1}", $"Command {i + 1}"), y, 30f);
            _commands.Add(Ui.Input(_editor, FieldX, y, fieldW, 30f, 200, i == 0 ? ".command" : "", FontSize));
        }

        // Keyboard keys (shared box, big button to record)
        RowLabel(Text.T("Клавиши", "Keys"), keysY, 30f);
        // The key box is 38 narrower than the full field to leave room for the 30-wide clear
        // button.
        var keyBox = Ui.At(Ui.Rect(_editor, "Keys"), FieldX, keysY, fieldW - 38f, 30f);
        Ui.Box(keyBox, Ui.Field, Ui.Border);
        _keysLabel = Ui.Label(keyBox, "", FontSize, Ui.TextColor, TextAlignmentOptions.Center);
        Ui.Button(keyBox, StartRecording);
        // Clearing cancels any recording in progress first, then empties only the working key
        // list.
        Ui.TextButton(_editor, "X", FieldX + fieldW - 30f, keysY, 30f, 30f, Ui.Border, () =>
        {
            KeyCombo.Cancel();
            _keys = new List<string>();
            RefreshEditor();
        }, 16f);

        // Screen button
        RowLabel(Text.T("Кнопка на экране", "Screen button"), buttonY, 30f);
        var btnBox = Ui.At(Ui.Rect(_editor, "ScreenButton"), FieldX, buttonY, fieldW - 38f, 30f);
        Ui.Box(btnBox, Ui.Field, Ui.Border);
        _buttonLabel = Ui.Label(btnBox, "", FontSize, Ui.TextColor, TextAlignmentOptions.Center);
        // Clicking the box steps through the configured button ids through NextButton.
        Ui.Button(btnBox, NextButton);

        // Shows the error text from Macros.Check when saving fails; it wraps across the 36-high
        // area.
        _status = Ui.Label(Ui.At(Ui.Rect(_editor, "Status"), Pad + 2f, statusY, EW - 24f, 36f), "", 14f, Ui.Error, TextAlignmentOptions.Center);
        _status.enableWordWrapping = true;

        // Save / cancel
        Ui.TextButton(_editor, Text.T("Сохранить", "Save"), EW - 12f - 130f, h - Pad - 30f, 130f, 30f, Ui.Accent, SaveEditor, FontSize);
        Ui.TextButton(_editor, Text.T("Отмена", "Cancel"), EW - 12f - 130f - 140f, h - Pad - 30f, 130f, 30f, Ui.Border, CloseEditor, FontSize);

        _editor.gameObject.SetActive(false);
    }
    static void RowLabel(string text, float y, float h) =>
        Ui.Label(Ui.At(Ui.Rect(_editor, "RowLabel"), 12f, y, LabelW, h), text, FontSize, Ui.TextColor, TextAlignmentOptions.Left);

    // Open the editor for a macro, null = new one
    static void OpenEditor(Macro m)
    {
        // _editing stays null for a new macro, which tells SaveEditor to add rather than update.
        _editing = m;
        _name.text = m?.Name ?? "";
        // A new macro starts with the palette's default colour.
        _color = m?.Color ?? Palette.Default;
        for (int i = 0; i < _commands.Count; i++)
            _commands[i].text = m != null && i < m.Commands.Count ? m.Commands[i] : "";
        _keys = m != null ? new List<string>(m.Keys) : new List<string>();
        _button = m?.Button ?? "";
        _status.text = "";
        // Only one window is shown at a time, and both use the shared position through Place.
        _menu.gameObject.SetActive(false);
        _editor.gameObject.SetActive(true);
        Place(_editor);
        RefreshEditor();
    }
    /// <summary>
    /// Closing the editor throws away unsaved field changes and returns to the menu.
    /// </summary>
    static void CloseEditor()
    {
        KeyCombo.Cancel();
        _editor.gameObject.SetActive(false);
        ShowMenu();
    }

    static void RefreshEditor()
    {
        // The picked colour's ring takes the text colour; the others blend into the background,
        // and the name field previews the colour.
        foreach (var (fill, ring, color) in _swatches) ring.effectColor = color == _color ? Ui.TextColor : Ui.Back;
        _name.textComponent.color = Ui.ParseColor(_color);

        // Frame calls RefreshEditor every frame while recording, so this live label follows the
        // keys as they are pressed.
        if (KeyCombo.Recording)
        {
            // what's pressed so far, shown while recording so you can see it works
            string seen = KeyCombo.Describe(KeyCombo.Recorded.Select(k => k.ToString()));
            _keysLabel.text = seen.Length > 0 ? seen + " ..." : Text.T("Нажмите клавиши... (Esc - отмена)", "Press keys... (Esc cancels)");
            _keysLabel.color = Ui.Accent;
        }
        else
        {
            _keysLabel.text = _keys.Count > 0 ? KeyCombo.Describe(_keys) : Text.T("не задано - нажмите", "none - click to set");
            _keysLabel.color = _keys.Count > 0 ? Ui.TextColor : Ui.Dim;
        }

        // A button id that is no longer in the config is still shown, with a note, instead of
        // being dropped.
        bool configured = _button.Length > 0 && _cfg.Buttons.Any(b => b.Id == _button);
        _buttonLabel.text = _button.Length == 0 ? Text.T("нет", "none") : configured ? _button : _button + Text.T(" (нет в конфиге)", " (not in config)");
        _buttonLabel.color = _button.Length > 0 ? Ui.TextColor : Ui.Dim;
    }

    // Keyboard recorder
    static void StartRecording()
    {
        // A click while a recording is already running is ignored.
        if (KeyCombo.Recording) return;
        KeyCombo.Record(keys =>
        {
            // A null result means the recording was cancelled, so the previous keys stay.
            if (keys != null) _keys = keys.Select(k => k.ToString()).ToList();
            RefreshEditor();
        });
        RefreshEditor();
    }

    // Dedicated button shown on screen
    static void NextButton()
    {
        var options = new List<string> { "" };       // "" = none
        options.AddRange(_cfg.Buttons.Select(b => b.Id));
        int i = options.IndexOf(_button);
        // With options ["", "A", "B"], "B" is at index 2 and steps to index 0, which is none; an
        // id missing from the config gives IndexOf -1, which also steps to none.
        _button = options[(i + 1) % options.Count];     // wraps back to none
        RefreshEditor();
    }

    static void SaveEditor()
    {
        // The new values are gathered into a fresh Macro first, so Check can validate them before
        // any existing macro is changed.
        var m = new Macro
        {
            Name = _name.text.Trim(),
            Color = _color,
            Commands = _commands.Select(c => c.text.Trim()).Where(c => c.Length > 0).ToList(),
            Keys = new List<string>(_keys),
            Button = _button,
        };
        string error = Macros.Check(m);
        // On a validation error the editor stays open with everything still filled in.
        if (error != null) { _status.text = error; return; }

        if (m.Button.Length > 0)                    // a button goes to one macro only
            foreach (var other in Macros.All.Where(o => o != _editing && o.Button == m.Button))
                other.Button = "";

        // A new macro is appended, so its tile lands after all the others and just before the add
        // tile.
        if (_editing == null)
            Macros.All.Add(m);
        else
        {
            // An existing macro is updated in place, keeping the same object in Macros.All.
            _editing.Name = m.Name;
            _editing.Color = m.Color;
            _editing.Commands = m.Commands;
            _editing.Keys = m.Keys;
            _editing.Button = m.Button;
            _editing.KeysChanged();                 // combo moved to another key -> old key disarmed too
        }

        Macros.Save();
        RefreshScreenButtons();
        // The pick is cleared before CloseEditor reopens the menu.
        _selected = null;
        CloseEditor();
    }

    // ==================== DRAG + KEYS ====================

    // Mouse and window position when the drag started
    static Vector2 _dragMouse, _dragPos;
    static bool _dragging;
    const float Pad = 10f;
    const float Header = 38f;   // title bar that doubles as the drag handle (menu and editor both)
    const float Bar = 28f;      // bottom button bars

    // Per-frame input
    public static void Frame(Keyboard kb)
    {
        if (!Visible) return;                           // not in game
        // Recording is fed every frame, and the editor label is refreshed only while the editor is
        // the open window.
        if (KeyCombo.Recording) { KeyCombo.RecordFrame(kb); if (_editor.gameObject.activeSelf) RefreshEditor(); }
        // The edit-mode tooltip is shown only while the pointer is over the toggle box.
        if (_menu.gameObject.activeSelf) _editTip.gameObject.SetActive(Ui.MouseOver(_editBox));
        Drag();
    }

    static void Drag()
    {
        var mouse = Mouse.current;
        // The editor takes precedence; with neither window open, any drag in progress ends.
        var win = _editor.gameObject.activeSelf ? _editor : _menu.gameObject.activeSelf ? _menu : null;
        if (mouse == null || win == null) { _dragging = false; return; }
        var pos = mouse.position.ReadValue();
        if (_dragging)
        {
            if (mouse.leftButton.isPressed)
            {
                // The mouse moves in screen pixels while _winPos is in canvas units: at a
                // scaleFactor of 2, a 100-pixel move shifts the window 50 units, and the 0.01
                // floor avoids dividing by zero.
                _winPos = _dragPos + (pos - _dragMouse) / Mathf.Max(0.01f, _canvasComp.scaleFactor);
                Place(win);
            }
            else
            {
                // Releasing the button ends the drag and saves the position once, not on every
                // frame of movement.
                _dragging = false;
                SaveWindowPos();                        // dropped -> remember where
            }
            return;
        }
        // A drag starts only on the frame the button goes down, and only over the open window's
        // title grip.
        if (!mouse.leftButton.wasPressedThisFrame) return;
        if (Ui.MouseOver(win == _menu ? _menuGrip : _editorGrip))
        {
            _dragging = true;
            _dragMouse = pos;
            _dragPos = _winPos;
        }
    }
}
