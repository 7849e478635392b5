using System;
using HarmonyLib;
using ProjectM.UI;
using Unity.Entities;

namespace CommandBinds;

// `.bind`, `.unbind` and `.binds` typed into chat are handled here. Returning
// false from the prefix stops ParseCommand, so the game never acts on them;
// everything else goes on to the game as usual.

[HarmonyPatch(typeof(ClientChatSystem), "ParseCommand")]
internal static class ChatInputPatch
{
    public static bool IsOurs(string text)
    {
        var op = text.TrimStart().Split(' ')[0].ToLowerInvariant();
        return op == ".bind" || op == ".unbind" || op == ".binds";
    }

    /// <summary>
    /// Any exception hands the text back to the game, so chat keeps working if this code fails.
    /// </summary>
    [HarmonyPrefix]
    private static bool Prefix(ClientChatSystem __instance, string text)
    {
        try
        {
            // Only the first word is checked, so ".bindx" and normal chat pass through untouched.
            if (text == null || !IsOurs(text)) return true;
            Chat.Reply(__instance.EntityManager, Binds.Handle(text));
            return false;
        }
        catch (Exception e) { Plugin.L.LogError(e); return true; }
    }
}
