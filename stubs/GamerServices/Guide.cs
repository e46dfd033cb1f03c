// Stand-in for XNA's Guide (Xbox LIVE guide: trial state, marketplace, message boxes), which MonoGame lacks.
using System;
using System.Collections.Generic;
using Stubs;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        // Message boxes close at once, so the guide is never on screen.
        public static bool IsVisible { get { return false; } }

        /// <summary>
        /// Starts as true, so the game runs as a trial until this is set; XNA's own property starts
        /// as false.
        /// </summary>
        public static bool SimulateTrialMode { get; set; } = true;

        public static bool IsTrialMode { get { return SimulateTrialMode; } }

        public static void ShowMarketplace(PlayerIndex player)
        {
            throw new GamerPrivilegeException("Player " + player + " is a local profile without Xbox LIVE; the marketplace cannot sell the game here.");
        }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return BeginShowMessageBox(PlayerIndex.One, title, text, buttons, focusButton, icon, callback, state);
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            Console.WriteLine("[{0}] {1}: {2}", icon, title, text);
            return new CompletedAsyncResult(null, callback, state);
        }
    }

    public enum MessageBoxIcon
    {
        Warning,
        Alert
    }
}
