/*
 * Shared static game state: the active controller, difficulty, menu state, button and circle
 * textures, storage device, signed-in gamer and player, plus a Stage number from which Mode is
 * derived. The two static handlers serve a message form: one closes it, and the other resumes play
 * when a form closes during a pause.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;

namespace Amoeba
{
    struct Animations
    {
        public static PlayerIndex playerIndex = PlayerIndex.One;
        public static Difficulty Difficulty;
        public static GameMenu gameMenu = GameMenu.Playing;
        public static bool Controller = false;
        public static Texture2D ButtonA, ButtonB, ButtonX, ButtonY;
        public static Texture2D[,] Textures;
        public static Texture2D[] FillCirc, OpenCirc;
        public static StorageDevice Storage;
        public static Gamer gamer;
        public static OddsNEnds.DualAnswer SizeBounds = new OddsNEnds.DualAnswer(4, 256);
        public static int Stage = 0;
        public static GameMode Mode
        {
            get {
                // Only stages 1, 3 and 5 have their own mapping; every other value, including the
                // initial 0, yields Splitting.
                if (Stage == 1)
                    return GameMode.Halving;
                else if (Stage == 3)
                    return GameMode.Splitting;
                else if (Stage == 5)
                    return GameMode.Grow;
                else
                    return GameMode.Splitting;
            }
        }
        public static Player player;
        public static void Messages_Trigger_Close(AmoebaForm Parent)
        {
            Parent.Close();
        }
        public static void Messages_OnClose(AmoebaForm Sender)
        {
            if(gameMenu == GameMenu.Paused)
                gameMenu = GameMenu.Playing;
        }
    }
}
