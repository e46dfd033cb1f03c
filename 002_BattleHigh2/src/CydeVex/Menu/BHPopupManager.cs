/*
 * Shows achievement notices one at a time through a single shared component. AddPopup builds a
 * PopupSet from the achievement data and adds it to a queue. If nothing is on screen, it shows
 * that set at once. While enabled, Update counts up to three seconds, then shows the next queued
 * set or hides the component when the queue is empty. Init must create the instance first, because
 * the SpriteBatch is assigned only there.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using BattleHighLibrary;

namespace CydeVex.Menu
{
    public struct PopupSet
    {
        public int rowID;
        public int colID;
        public string text;

        public static PopupSet GetPopupSet(int charID, int achievementID)
        {
            PopupSet p = new PopupSet();

            // The fixed header goes on the first line and the achievement title on the second.
            p.text = "Journal Entry Written!\n";
            BHAchievementSet.BHAchievement ach = BHAchievementSet.GetAchievement(charID, achievementID);
            p.text += ach.title;
            ach.GetRowCol(out p.rowID, out p.colID);
            System.Console.WriteLine(p.rowID + " : :: : " + p.colID);

            return p;
        }
    }

    public class BHPopupManager : DrawableGameComponent
    {
        static Texture2D popupBackground;

        Queue<PopupSet> _popupsToDisplay = new Queue<PopupSet>();
        PopupSet _currentSet;

        SpriteBatch sb;

        public static BHPopupManager Instance { get; private set; }

        public BHPopupManager(Game game) : base(game)
        {
            // The texture field is static, so every construction reloads it and overwrites the
            // shared value.
            popupBackground = game.Content.Load<Texture2D>(@"Interface\AchievementIcons\AchievementPopupBox");
        }

        public static BHPopupManager Init(Game game, SpriteBatch spriteBatch)
        {
            if (Instance == null)
            {
                Instance = new BHPopupManager(game);

                game.Components.Add(Instance);
                Instance.Enabled = false;
                Instance.Visible = false;

                Instance.sb = spriteBatch;
                // A high order puts this component after those with lower values in both update
                // and draw, so the popup is drawn over them.
                Instance.UpdateOrder = 4000;
                Instance.DrawOrder = 4000;
            }

            return Instance;
        }

        public void AddPopup(int charID, int achivementID)
        {
            PopupSet set = PopupSet.GetPopupSet(charID, achivementID);
            _popupsToDisplay.Enqueue(set);

            // A disabled component means no popup is on screen, so the set just added is taken
            // from the queue at once. Otherwise it waits for the current popup's three seconds to
            // run out.
            if (!Enabled)
                NextPopup();
        }

        float displayTime = 0f;
        public override void Update(GameTime gameTime)
        {
            // Time advances only while the component is enabled, because the game calls Update
            // only then.
            displayTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (displayTime > 3f)
            {
                NextPopup();
            }

            base.Update(gameTime);
        }

        void NextPopup()
        {
            if (_popupsToDisplay.Count > 0)
            {
                _currentSet = _popupsToDisplay.Dequeue();

                displayTime = 0f;

                Enabled = true;
                Visible = true;
            }
            else
            {
                Enabled = false;
                Visible = false;
            }
        }

        public override void Draw(GameTime gameTime)
        {
            sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, BHRoot.defaultSpriteMatrix);
            sb.Draw(popupBackground, new Vector2(640f, 550f), null, Color.White, 0f, new Vector2(532f, 0f), 1f, SpriteEffects.None, 0f);
            sb.DrawString(BHRoot.CommandListFont, _currentSet.text, new Vector2(235f, 575f), Color.White);
            // The icon sheet uses 92-pixel cells with a 1-pixel gap. rowID picks x and colID picks
            // y, so rowID 2 and colID 1 give the source rectangle (187, 94, 92, 92).
            sb.Draw(BHJournal.AchievementIcon, new Vector2(135f, 567f), new Rectangle(1 + 93 * _currentSet.rowID, 1 + 93 * _currentSet.colID, 92, 92), Color.White);
            sb.End();

            base.Draw(gameTime);
        }
    }
}
