namespace CommandBinds;

/// <summary>Two hand-written languages: the system's language, or the one forced in the settings file.</summary>
public static class Text
{
    /// <summary>
    /// Set once in Plugin.Load before any UI text is built; strings already made keep their
    /// language.
    /// </summary>
    public static bool Ru = true;

    /// <summary>
    /// Both texts are always evaluated; only the chosen one is returned.
    /// </summary>
    public static string T(string ru, string en) => Ru ? ru : en;
}
