using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using BepInEx;

namespace CommandBinds;

/// <summary>
/// Read when the game starts: a settings file with comments, every value explained.
/// Nothing is saved back - edit it, restart the game.
/// </summary>
public class Settings
{
    public string Language { get; set; } = "auto";

    public ThemeColors Theme { get; set; } = new();
    public Place MenuButton { get; set; } = new() { Anchor = "BottomLeft", X = 20, Y = 20, Width = 150, Height = 30 };
    public WindowLayout Window { get; set; } = new();
    public MenuLayout Menu { get; set; } = new();
    public List<Place> Buttons { get; set; } = new()
    {
        new() { Id = "B1", Anchor = "Bottom", X = 236, Y = 115, Width = 44, Height = 44 },
        new() { Id = "B2", Anchor = "Bottom", X = 296, Y = 115, Width = 44, Height = 44 },
        new() { Id = "B3", Anchor = "Bottom", X = 356, Y = 115, Width = 44, Height = 44 },
        new() { Id = "B4", Anchor = "Bottom", X = 416, Y = 115, Width = 44, Height = 44 },
        new() { Id = "B5", Anchor = "Bottom", X = 476, Y = 115, Width = 44, Height = 44 },
    };

    /// <summary>Comments, trailing commas and any letter case in the names are accepted.</summary>
    static readonly JsonSerializerOptions Options = new()
    {
        ReadCommentHandling = JsonCommentHandling.Skip,
        AllowTrailingCommas = true,
        PropertyNameCaseInsensitive = true,
    };

    const string DefaultText = @"// CommandBinds: read when the game starts. After editing, restart the game.
// Читается при запуске игры. Изменили файл - перезапустите игру.
//
// Positions are pixels from the Anchor corner on a 1920x1080 screen (scaled for other sizes).
// Anchor: TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight.
// Позиции - пиксели от угла Anchor на экране 1920x1080 (на других размерах масштабируются).
{
  // interface language: auto, ru, en
  ""Language"": ""auto"",

  // colors #RRGGBB, opacity 0..100 (0 = invisible)
  // цвета #RRGGBB, непрозрачность 0..100 (0 - невидимо)
  ""Theme"": {
    ""Background"": ""#1f1a2e"", ""BackgroundOpacity"": 45,   // windows and buttons / окна и кнопки
    ""Field"": ""#2b243d"", ""FieldOpacity"": 50,             // input fields and tiles / поля ввода и плитки
    ""Border"": ""#4d4261"", ""BorderOpacity"": 60,           // frames / рамки
    ""Accent"": ""#8c40f2"",                                // edit mode, selection, main actions / редактирование, выбор, главные кнопки
    ""Text"": ""#e8d9c0"",
    ""TextDim"": ""#998c80"",                               // hints, empty buttons / подсказки, пустые кнопки
    ""Error"": ""#f2665a""
  },

  // the button that opens the macro menu; ""Text"" replaces its caption
  // кнопка, открывающая меню макросов; ""Text"" - своя надпись
  ""MenuButton"": { ""Anchor"": ""BottomLeft"", ""X"": 20, ""Y"": 20, ""Width"": 150, ""Height"": 30, ""Text"": """" },

  // the menu and editor windows: where they first open (bottom-left corner), whether a dragged
  // window keeps its place, size multiplier, editor width, titles (empty = default)
  // окна меню и редактора: где открываются (левый нижний угол), запоминать ли место после
  // перетаскивания, множитель размера, ширина редактора, заголовки (пусто - по умолчанию)
  ""Window"": { ""X"": 20, ""Y"": 60, ""RememberPosition"": true, ""Scale"": 1.0, ""EditorWidth"": 410, ""MenuTitle"": """", ""EditorTitle"": """" },

  // the menu: macros per row and rows per page (more macros -> pages), tile size and gap
  // меню: макросов в строке, строк на странице (больше - листаются страницы), размер плитки и отступ
  ""Menu"": { ""Columns"": 4, ""Rows"": 3, ""TileSize"": 52, ""Gap"": 6 },

  // on-screen buttons: as many as you like. A macro is put on a button by its Id in the macro editor.
  // ""Text"" is shown while no macro is on the button (empty = the Id).
  // Anchor ""Bottom"": X is from the screen centre to the right (minus = left).
  // кнопки на экране: сколько угодно. Макрос ставится на кнопку по её Id в окне макроса.
  // ""Text"" - надпись, пока на кнопке нет макроса (пусто - Id).
  // Anchor ""Bottom"": X - от центра экрана вправо (минус - влево).
  ""Buttons"": [
    { ""Id"": ""B1"", ""Anchor"": ""Bottom"", ""X"": 236, ""Y"": 115, ""Width"": 44, ""Height"": 44, ""Text"": """" },
    { ""Id"": ""B2"", ""Anchor"": ""Bottom"", ""X"": 296, ""Y"": 115, ""Width"": 44, ""Height"": 44, ""Text"": """" },
    { ""Id"": ""B3"", ""Anchor"": ""Bottom"", ""X"": 356, ""Y"": 115, ""Width"": 44, ""Height"": 44, ""Text"": """" },
    { ""Id"": ""B4"", ""Anchor"": ""Bottom"", ""X"": 416, ""Y"": 115, ""Width"": 44, ""Height"": 44, ""Text"": """" },
    { ""Id"": ""B5"", ""Anchor"": ""Bottom"", ""X"": 476, ""Y"": 115, ""Width"": 44, ""Height"": 44, ""Text"": """" }
  ],

  // hide buttons that have no macro / прятать кнопки без макроса
  ""HideEmptyButtons"": false
}";

    /// <summary>CommandBinds.json in BepInEx's config folder.</summary>
    public static string FilePath => Path.Combine(Paths.ConfigPath, "CommandBinds.json");

    /// <summary>Reads the file, writing the commented default first if there is none.</summary>
    public static Settings Load()
    {
        // A missing file gets the commented default written out; the defaults in this class must
        // match that text, since this first run returns them without reading the file.
        if (!File.Exists(FilePath))
        {
            File.WriteAllText(FilePath, DefaultText);
            return new Settings();
        }
        // A file holding only "null" deserializes to null, so the defaults are used; a malformed
        // file throws and Plugin falls back to defaults.
        Settings settings = JsonSerializer.Deserialize<Settings>(File.ReadAllText(FilePath), Options) ?? new Settings();
        // Missing sections come back null from the file and numbers can be anything, so every
        // section is filled and clamped here before use.
        settings.Fix();
        return settings;
    }

    public bool HideEmptyButtons { get; set; }

    /// <summary>Fills in what the file left out and tames the numbers: sizes into range, no blank ids.</summary>
    void Fix()
    {
        Theme ??= new ThemeColors();
        // The menu button's own default place differs from a bare Place, so it is copied from a
        // fresh Settings.
        MenuButton ??= new Settings().MenuButton;
        Window ??= new WindowLayout();
        Window.Scale = Math.Clamp(Window.Scale, 0.5f, 2f);
        Window.EditorWidth = Math.Clamp(Window.EditorWidth, 360f, 900f);
        Window.MenuTitle ??= "";
        Window.EditorTitle ??= "";
        Menu ??= new MenuLayout();
        Menu.Columns = Math.Clamp(Menu.Columns, 1, 12);
        Menu.Rows = Math.Clamp(Menu.Rows, 1, 12);
        Menu.TileSize = Math.Clamp(Menu.TileSize, 24f, 200f);
        Menu.Gap = Math.Clamp(Menu.Gap, 0f, 100f);
        Buttons ??= new List<Place>();
        // A screen button without an Id cannot hold a macro, so it is dropped; this runs before
        // the trim loop, which needs Id to be non-null.
        Buttons.RemoveAll(b => b == null || string.IsNullOrWhiteSpace(b.Id));
        foreach (Place b in Buttons)
        {
            // Width and height are kept at 16 pixels or more so a button cannot vanish; there is
            // no upper limit.
            b.Width = Math.Max(16, b.Width);
            b.Height = Math.Max(16, b.Height);
            // Ids are trimmed so " B1" in the file matches "B1" in the macro editor.
            b.Id = b.Id.Trim();
        }
    }

    public class Place
    {
        public string Id { get; set; }
        /// <summary>TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight.</summary>
        public string Anchor { get; set; } = "BottomRight";
        /// <summary>Pixels from the Anchor corner on a 1920x1080 screen.</summary>
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; } = 56;
        public float Height { get; set; } = 56;
        /// <summary>Caption: the menu button's own, a screen button's while no macro is on it.</summary>
        public string Text { get; set; } = "";
    }

    /// <summary>The macro menu.</summary>
    public class MenuLayout
    {
        /// <summary>Macros per row. More macros than fit: pages.</summary>
        public int Columns { get; set; } = 4;
        /// <summary>
        /// Together with Columns this sets the page size: 4 x 3 = 12 macros per page by default.
        /// </summary>
        public int Rows { get; set; } = 3;
        /// <summary>Tile size in pixels before scaling.</summary>
        public float TileSize { get; set; } = 52;
        /// <summary>In between the tiles before scaling.</summary>
        public float Gap { get; set; } = 6;
    }

    /// <summary>The menu and the macro editor.</summary>
    public class WindowLayout
    {
        /// <summary>Opens where its bottom-left corner is put: this many pixels from the screen's left edge...</summary>
        public float X { get; set; } = 20;
        /// <summary>...and this far up from its bottom edge.</summary>
        public float Y { get; set; } = 60;
        /// <summary>Whether a dragged window keeps its place.</summary>
        public bool RememberPosition { get; set; } = true;
        /// <summary>
        /// Clamped to 0.5..2 on load.
        /// </summary>
        public float Scale { get; set; } = 1f;
        /// <summary>The editor window, in pixels before scaling.</summary>
        public float EditorWidth { get; set; } = 410;
        /// <summary>Window titles. Empty takes the default.</summary>
        public string MenuTitle { get; set; } = "";
        public string EditorTitle { get; set; } = "";
    }

    /// <summary>Colors as #RRGGBB, opacities 0..100.</summary>
    public class ThemeColors
    {
        public string Background { get; set; } = "#1f1a2e";
        public int BackgroundOpacity { get; set; } = 45;
        public string Field { get; set; } = "#2b243d";
        public int FieldOpacity { get; set; } = 50;
        public string Border { get; set; } = "#4d4261";
        public int BorderOpacity { get; set; } = 60;
        public string Accent { get; set; } = "#8c40f2";
        public string Text { get; set; } = "#e8d9c0";
        public string TextDim { get; set; } = "#998c80";
        public string Error { get; set; } = "#f2665a";
    }
}
