using ProjectM;
using ProjectM.Network;
using ProjectM.UI;
using Unity.Entities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CommandBinds;

/// <summary>V Rising's own chat, used directly: nothing is typed into the chat box.</summary>
static class Chat
{
    /// <summary>The client world - created when the game starts, gone when it leaves.</summary>
    static World Client()
    {
        // The client world is found by name each call; null means the player is at the menu or
        // loading.
        foreach (var w in World.s_AllWorlds)
            if (w != null && w.IsCreated && w.Name == "Client_0") return w;
        return null;
    }

    static bool Has<T>(EntityManager em)
        => !em.CreateEntityQuery(ComponentType.ReadOnly<T>()).IsEmpty;

    /// <summary>True while the player is standing in the world itself.</summary>
    public static bool InGame()
    {
        World w = Client();
        if (w == null) return false;
        EntityManager em = w.EntityManager;
        // Both a local user and a local character must exist, which separates standing in the
        // world from merely being connected.
        return Has<LocalUser>(em) && Has<LocalCharacter>(em);
    }

    /// <summary>True while the chat box or another text field is in use: the keys belong to it then.</summary>
    public static bool IsTyping()
    {
        ClientChatSystem chat = Client()?.GetExistingSystemManaged<ClientChatSystem>();
        // The chat window state is checked first; if the client world is gone this is skipped and
        // only the selected UI field counts.
        if (chat != null && chat._CurrentState == ChatWindowState.Focus) return true;

        // a text field is selected: the keys belong to that field
        GameObject sel = EventSystem.current?.currentSelectedGameObject;
        return sel != null && (sel.GetComponent<TMPro.TMP_InputField>() != null
            || sel.GetComponent<UnityEngine.UI.InputField>() != null);
    }

    /// <summary>Sends a command line into the game chat. False if there was nothing to send to.</summary>
    public static bool Send(string text)
    {
        // Non-commands report success so the queue moves on; only a lost world reports failure.
        if (!Plugin.IsCommand(text)) return true; // not a command: skip it, keep the queue going

        World w = Client();
        if (w == null || !InGame()) return false;
        // The message goes to local chat through the game's helper, so the chat box text and focus
        // are left untouched.
        ChatHelper.SendChatMessageOfType(w.EntityManager, text, ChatMessageType.Local, default);
        return true;
    }

    /// <summary>Shows a line in the player's own chat window only: nothing goes to the server.</summary>
    public static void Reply(EntityManager em, string text) => ClientSystemChatUtils.AddLocalSystemMessage(em, text);
}
