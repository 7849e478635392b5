// Stand-in for the game's own client assemblies: the local user and character, the chat system
// that takes each line submitted in the chat box, and the helpers that send a chat line to the
// server (printed as "[chat Local] ...") or show one in the player's own chat window ("[system] ...").
using System;
using System.Runtime.CompilerServices;
using Unity.Entities;

namespace ProjectM.Network
{
    public struct LocalUser { }

    public struct NetworkId { }

    public enum ChatMessageType { Local }
}

namespace ProjectM
{
    using ProjectM.Network;

    public struct LocalCharacter { }

    public static class ChatHelper
    {
        public static void SendChatMessageOfType(EntityManager entityManager, string text, ChatMessageType type, NetworkId target)
            => Console.WriteLine($"[chat {type}] {text}");
    }
}

namespace ProjectM.UI
{
    using ProjectM.Network;

    public enum ChatWindowState { Closed, Focus }

    public class ClientChatSystem : SystemBase
    {
        public ChatWindowState _CurrentState;

        /// <summary>Called with each line submitted in the chat box: it goes out as a local chat message.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ParseCommand(string text) => ChatHelper.SendChatMessageOfType(EntityManager, text, ChatMessageType.Local, default);
    }

    public static class ClientSystemChatUtils
    {
        public static void AddLocalSystemMessage(EntityManager entityManager, string text) => Console.WriteLine($"[system] {text}");
    }
}
