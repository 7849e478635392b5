/*
 * Eight hex colors offered for macros; Default matches the first and fills in missing colors.
 */
namespace CommandBinds;

/// <summary>Macro colors.</summary>
public static class Palette
{
    public const string Default = "#e8d9c0";
    public static readonly string[] Colors = { "#e8d9c0", "#e05a5a", "#e8a24a", "#e8d84a",
                                               "#6fcf6f", "#4ac8e8", "#6a8de8", "#b07ae8" };
}
