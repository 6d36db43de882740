/*
 * Registers system-wide hot keys through RegisterHotKey with no window, so WM_HOTKEY arrives in
 * the thread's message queue, where WPF's ComponentDispatcher filter sees it. A static table maps
 * each id to its HotKey. The filter is attached when the table gains its first entry and detached
 * when its last entry is removed. A matching message raises that key's Triggered event and is
 * marked handled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Interop;
using Prinera.Utilities.PInvoke;

namespace Prinera.Utilities.General
{
    /// <summary>
    /// A system-wide hot key; Triggered is raised on the thread that registered it.
    /// </summary>
    public class HotKey
    {
        private const int WM_HOTKEY = 0x0312;
        private static readonly Dictionary<int, HotKey> Registered = new Dictionary<int, HotKey>();

        public HotKey(Key key, KeyModifier modifiers)
        {
            Key = key;
            Modifiers = modifiers;
            // Packs the virtual-key code into the low 16 bits and the modifier flags above them.
            // For example, Ctrl (2) with virtual key 0x41 gives 0x20041.
            Id = KeyInterop.VirtualKeyFromKey(key) + ((int)modifiers * 0x10000);
        }

        private Key Key { get; set; }
        private KeyModifier Modifiers { get; set; }
        public int Id { get; private set; }

        public event EventHandler Triggered;

        public static bool Register(HotKey hotKey)
        {
            if (Registered.Count == 0)
            {
                ComponentDispatcher.ThreadFilterMessage += OnThreadFilterMessage;
            }
            // The entry is stored even when RegisterHotKey then fails, and a second key with the
            // same id replaces the first.
            Registered[hotKey.Id] = hotKey;
            return User32.RegisterHotKey(IntPtr.Zero, hotKey.Id, (uint)hotKey.Modifiers, (uint)KeyInterop.VirtualKeyFromKey(hotKey.Key));
        }

        public static void Unregister(int id)
        {
            if (Registered.Remove(id))
            {
                User32.UnregisterHotKey(IntPtr.Zero, id);
                if (Registered.Count == 0)
                {
                    ComponentDispatcher.ThreadFilterMessage -= OnThreadFilterMessage;
                }
            }
        }

        private static void OnThreadFilterMessage(ref MSG msg, ref bool handled)
        {
            HotKey hotKey;
            // For WM_HOTKEY, wParam carries the id that was given at registration.
            if (!handled && msg.message == WM_HOTKEY && Registered.TryGetValue((int)msg.wParam, out hotKey))
            {
                if (hotKey.Triggered != null)
                {
                    hotKey.Triggered(hotKey, EventArgs.Empty);
                }
                handled = true;
            }
        }
    }
}
