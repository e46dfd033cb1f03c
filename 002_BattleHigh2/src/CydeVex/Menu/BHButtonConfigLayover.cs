/*
 * Shows a modal overlay for remapping eight gamepad buttons to six fighting actions for one
 * player's input. Update reads that player's input each frame: up/down moves between eight rows, a
 * button press on an action row binds it, row 6 restores defaults or toggles the keyboard layout,
 * and row 7 or Back exits. The shared binding dictionary is edited in place, and exiting copies
 * both players' bindings into save data, removes this component and re-enables the parent. Draw
 * lists each action with the glyphs of every button currently bound to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using CydeVex.Characters;
using BattleHighLibraryTwo.Input;
using Microsoft.Xna.Framework.Media;

namespace CydeVex.Menu
{
	public class BHButtonConfigLayover : DrawableGameComponent
	{
		private BHInput input;
		private GameComponent parent;
		/// <summary>
		/// This is the same Dictionary object held in BHInput.InputDictionaries, so every
		/// assignment here changes live bindings at once.
		/// </summary>
		private Dictionary<Microsoft.Xna.Framework.Input.Buttons, BHInputButtons> inputDict;
		/// <summary>
		/// Maps each button to one display character, rebuilt whenever the keyboard layout changes.
		/// </summary>
		private Dictionary<Microsoft.Xna.Framework.Input.Buttons, char> buttonToChar;
		private BHMenuList list;
		private Microsoft.Xna.Framework.Input.Buttons[] buttonList = new Microsoft.Xna.Framework.Input.Buttons[]{Microsoft.Xna.Framework.Input.Buttons.A, Microsoft.Xna.Framework.Input.Buttons.B, Microsoft.Xna.Framework.Input.Buttons.Y, Microsoft.Xna.Framework.Input.Buttons.X, Microsoft.Xna.Framework.Input.Buttons.LeftShoulder, Microsoft.Xna.Framework.Input.Buttons.LeftTrigger, Microsoft.Xna.Framework.Input.Buttons.RightShoulder, Microsoft.Xna.Framework.Input.Buttons.RightTrigger};
		/// <summary>
		/// bhbList and bhbNames are parallel and index menu rows 0–5; rows 6 and 7 (Reset, Exit)
		/// come after them.
		/// </summary>
		private BHInputButtons[] bhbList = new BHInputButtons[]{BHInputButtons.LPunch, BHInputButtons.HPunch, BHInputButtons.LKick, BHInputButtons.HKick, BHInputButtons.JAttack, BHInputButtons.Throw};
		private string[] bhbNames = new string[]{"Light Punch:  ", "Heavy Punch:  ", "Light Kick:  ", "Heavy Kick:  ", "Jump Attack:  ", "Throw:  "};
		public BHButtonConfigLayover(Game game, GameComponent parent, BHInput input) : base(game)
		{
			// Stays null for the non-controlling player, so that player's glyphs use the default
			// text and row 6 offers no layout toggle.
			bool? usingAltKeyboard = null;
			if (input.PlayerIndex == BHRoot.ControllingPlayer)
			{
				inputDict = BHInput.InputDictionaries[0];
				usingAltKeyboard = BHRoot.usingAlternateKeyboard;
			}
			else
			{
				inputDict = BHInput.InputDictionaries[1];
			}
			this.input = input;
			this.parent = parent;
			// Eight single-entry rows, one per menu choice 0–7.
			int[][] indexList = new int[][]{new int[1], new int[]{1}, new int[]{2}, new int[]{3}, new int[]{4}, new int[]{5}, new int[]{6}, new int[]{7}};
			CreateNewButtonToCharConversion(usingAltKeyboard);
			list = new BHMenuList(indexList, true);
			// Added runs on every Enabled change, including the disable in ExitButtonConfig, so
			// the cursor is back on the first row each time the overlay is used.
			base.EnabledChanged += Added;
		}
		private void CreateNewButtonToCharConversion(bool? usingAltKeyboard)
		{
			// Each glyph is the first character of the button's instructional text for the chosen
			// layout.
			buttonToChar = new Dictionary<Microsoft.Xna.Framework.Input.Buttons, char>{ {
				Microsoft.Xna.Framework.Input.Buttons.A,
				StringHelper.GetInstructionalText("Btn_A", usingAltKeyboard)[0]
			}, {
				Microsoft.Xna.Framework.Input.Buttons.B,
				StringHelper.GetInstructionalText("Btn_B", usingAltKeyboard)[0]
			}, {
				Microsoft.Xna.Framework.Input.Buttons.Y,
				StringHelper.GetInstructionalText("Btn_Y", usingAltKeyboard)[0]
			}, {
				Microsoft.Xna.Framework.Input.Buttons.X,
				StringHelper.GetInstructionalText("Btn_X", usingAltKeyboard)[0]
			}, {
				Microsoft.Xna.Framework.Input.Buttons.LeftShoulder,
				StringHelper.GetInstructionalText("Btn_LeftBumper", usingAltKeyboard)[0]
			}, {
				Microsoft.Xna.Framework.Input.Buttons.LeftTrigger,
				StringHelper.GetInstructionalText("Btn_LeftTrigger", usingAltKeyboard)[0]
			}, {
				Microsoft.Xna.Framework.Input.Buttons.RightShoulder,
				StringHelper.GetInstructionalText("Btn_RightBumper", usingAltKeyboard)[0]
			}, {
				Microsoft.Xna.Framework.Input.Buttons.RightTrigger,
				StringHelper.GetInstructionalText("Btn_RightTrigger", usingAltKeyboard)[0]
			}};
		}
		public override void Initialize()
		{
			base.Initialize();
		}
		private void Added(object sender, EventArgs args)
		{
			// Steps up one row at a time until choice 0, so it works from any cursor position.
			while (list.CurrentChoice != 0)
			{
				list.moveUp();
			}
		}
		public override void Update(GameTime gameTime)
		{
			// While the system guide is open, input is not polled and nothing can be changed.
			if (BHRoot.GuideIsVisible)
			{
				base.Update(gameTime);
			}
			else
			{
				input.Update(gameTime);
				if (input.CheckGamePadPress(Microsoft.Xna.Framework.Input.Buttons.DPadDown) || input.CheckGamePadPress(Microsoft.Xna.Framework.Input.Buttons.RightThumbstickDown))
				{
					list.moveDown();
					// Volume is a percentage scaled to 0–1 (80 gives 0.8). Down plays at pitch
					// -0.25 and up at +0.25.
					BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)BHSaveLoad.GameData.SFXVol * 0.01f, -0.25f, 0f);
				}
				if (input.CheckGamePadPress(Microsoft.Xna.Framework.Input.Buttons.DPadUp) || input.CheckGamePadPress(Microsoft.Xna.Framework.Input.Buttons.RightThumbstickUp))
				{
					list.moveUp();
					BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuClick, (float)BHSaveLoad.GameData.SFXVol * 0.01f, 0.25f, 0f);
				}
				switch (list.CurrentChoice)
				{
				case 6:
				{
					if (input.CheckGamePadPress(Microsoft.Xna.Framework.Input.Buttons.A))
					{
						// Every key present in the default dictionary is copied back. ToArray
						// takes the keys first, then inputDict is written key by key.
						foreach (Microsoft.Xna.Framework.Input.Buttons button in BHInput.DefaultInputDict.Keys.ToArray())
						{
							inputDict[button] = BHInput.DefaultInputDict[button];
						}
						BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, (float)BHSaveLoad.GameData.SFXVol * 0.01f, 0.25f, 0f);
					}
					// The toggle appears only when a layout flag exists. It flips the global flag,
					// pushes it into the keyboard input and rebuilds the glyphs so that Draw shows
					// the new layout.
					if (BHRoot.usingAlternateKeyboard.HasValue && input.CheckGamePadPress(Microsoft.Xna.Framework.Input.Buttons.Y))
					{
						BHRoot.usingAlternateKeyboard = !BHRoot.usingAlternateKeyboard;
						((BHKeyboardInput)input).UsingAlternateKeyboard = BHRoot.usingAlternateKeyboard;
						CreateNewButtonToCharConversion(BHRoot.usingAlternateKeyboard);
					}
					break;
				}
				case 7:
					// The early return skips the Back check and base.Update, because the component
					// has just removed itself.
					if (input.CheckGamePadPress(Microsoft.Xna.Framework.Input.Buttons.A) || input.CheckGamePadPress(Microsoft.Xna.Framework.Input.Buttons.Start))
					{
						ExitButtonConfig();
						return;
					}
					break;
				default:
				{
					// Rows 0–5: each listed button pressed this frame is rebound to this row's
					// action. Several buttons may share one action, and a button's old action is
					// simply replaced.
					foreach (Microsoft.Xna.Framework.Input.Buttons button in buttonList)
					{
						if (input.CheckGamePadPress(button))
						{
							inputDict[button] = bhbList[list.CurrentChoice];
							BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, (float)BHSaveLoad.GameData.SFXVol * 0.01f, 0f, 0f);
						}
					}
					break;
				}
				}
				// Back exits from any row. On exit base.Update is not called.
				if (input.CheckGamePadPress(Microsoft.Xna.Framework.Input.Buttons.Back))
				{
					ExitButtonConfig();
				}
				else
				{
					base.Update(gameTime);
				}
			}
		}
		private void ExitButtonConfig()
		{
			// Both players' dictionaries are saved, whichever one was edited, across the same
			// eight buttons in buttonList.
			BHSaveLoad.GameData.AInput[0] = BHInput.InputDictionaries[0][Microsoft.Xna.Framework.Input.Buttons.A];
			BHSaveLoad.GameData.BInput[0] = BHInput.InputDictionaries[0][Microsoft.Xna.Framework.Input.Buttons.B];
			BHSaveLoad.GameData.XInput[0] = BHInput.InputDictionaries[0][Microsoft.Xna.Framework.Input.Buttons.X];
			BHSaveLoad.GameData.YInput[0] = BHInput.InputDictionaries[0][Microsoft.Xna.Framework.Input.Buttons.Y];
			BHSaveLoad.GameData.LeftBumTrigInput[0] = BHInput.InputDictionaries[0][Microsoft.Xna.Framework.Input.Buttons.LeftShoulder];
			BHSaveLoad.GameData.LeftTrigInput[0] = BHInput.InputDictionaries[0][Microsoft.Xna.Framework.Input.Buttons.LeftTrigger];
			BHSaveLoad.GameData.RightBumTrigInput[0] = BHInput.InputDictionaries[0][Microsoft.Xna.Framework.Input.Buttons.RightShoulder];
			BHSaveLoad.GameData.RightTrigInput[0] = BHInput.InputDictionaries[0][Microsoft.Xna.Framework.Input.Buttons.RightTrigger];
			BHSaveLoad.GameData.AInput[1] = BHInput.InputDictionaries[1][Microsoft.Xna.Framework.Input.Buttons.A];
			BHSaveLoad.GameData.BInput[1] = BHInput.InputDictionaries[1][Microsoft.Xna.Framework.Input.Buttons.B];
			BHSaveLoad.GameData.XInput[1] = BHInput.InputDictionaries[1][Microsoft.Xna.Framework.Input.Buttons.X];
			BHSaveLoad.GameData.YInput[1] = BHInput.InputDictionaries[1][Microsoft.Xna.Framework.Input.Buttons.Y];
			BHSaveLoad.GameData.LeftBumTrigInput[1] = BHInput.InputDictionaries[1][Microsoft.Xna.Framework.Input.Buttons.LeftShoulder];
			BHSaveLoad.GameData.LeftTrigInput[1] = BHInput.InputDictionaries[1][Microsoft.Xna.Framework.Input.Buttons.LeftTrigger];
			BHSaveLoad.GameData.RightBumTrigInput[1] = BHInput.InputDictionaries[1][Microsoft.Xna.Framework.Input.Buttons.RightShoulder];
			BHSaveLoad.GameData.RightTrigInput[1] = BHInput.InputDictionaries[1][Microsoft.Xna.Framework.Input.Buttons.RightTrigger];
			// The overlay takes itself out of the game's components and hands control back to the
			// parent component.
			base.Game.Components.Remove(this);
			base.Enabled = false;
			parent.Enabled = true;
			BHSFXList.AddSFXInstance(ref BHRoot.GlobalSFXList.SFXIntList, BHRoot.GlobalSFXList.MenuSelect, (float)BHSaveLoad.GameData.SFXVol * 0.01f, -0.25f, 0f);
		}
		protected override void Dispose(bool disposing)
		{
			// Disposing also unregisters the overlay and re-enables the parent, so the parent
			// regains control even without a normal exit.
			base.Game.Components.Remove(this);
			parent.Enabled = true;
			base.Dispose(disposing);
		}
		private void DrawInstruction(ref SpriteBatch sb)
		{
			switch (list.CurrentChoice)
			{
			// The hint text follows the selected row. Reset shows the variant with the layout
			// toggle only when a layout flag exists.
			case 6:
				if (BHRoot.usingAlternateKeyboard.HasValue)
				{
					sb.DrawString(BHRoot.fontMedium, StringHelper.GetInstructionalText("Select_Exit_C", input.UsingAlternateKeyboard), new Vector2(125f, 580f), Color.White);
				}
				else
				{
					sb.DrawString(BHRoot.fontMedium, StringHelper.GetInstructionalText("Select_Exit_B", input.UsingAlternateKeyboard), new Vector2(125f, 580f), Color.White);
				}
				break;
			case 7:
				sb.DrawString(BHRoot.fontMedium, StringHelper.GetInstructionalText("Select_Exit_B", input.UsingAlternateKeyboard), new Vector2(125f, 580f), Color.White);
				break;
			default:
				sb.DrawString(BHRoot.fontMedium, StringHelper.GetInstructionalText("Assign", input.UsingAlternateKeyboard), new Vector2(125f, 580f), Color.White);
				break;
			}
		}
		public override void Draw(GameTime gameTime)
		{
			SpriteBatch sb = base.Game.Services.GetService(typeof(SpriteBatch)) as SpriteBatch;
			// Non-premultiplied blending lets the alpha of 216 in the backdrop below dim the game
			// behind the overlay.
			sb.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, BHRoot.defaultSpriteMatrix);
			sb.Draw(BHRoot.pixel, BHRoot.RECT_GAME_WINDOW, new Color(0, 0, 0, 216));
			// The origin is half the sheet width, so the title is centred horizontally on x = 640.
			sb.Draw(BHMainMenu.selections, new Vector2(640f, 50f), new Rectangle?(BHMainMenu.ModesRects[6]), Color.White, 0f, new Vector2((float)BHMainMenu.selections.Width * 0.5f, 0f), 1f, SpriteEffects.None, 0f);
			Color color = Color.Gray;
			for (int i = 0; i < bhbList.Length; i++)
			{
				color = ((list.CurrentChoice == i) ? Color.White : Color.Gray);
				string line = bhbNames[i].ToString();
				string lineExt = "--";
				// Collects the glyph of every button bound to action i in dictionary order, joined
				// by the slash text. For example, two bound buttons give "g1/g2", and no bound
				// buttons leave "--".
				foreach (Microsoft.Xna.Framework.Input.Buttons key in inputDict.Keys)
				{
					if (inputDict[key] != bhbList[i])
					{
						continue;
					}
					if (lineExt == "--")
					{
						char c = buttonToChar[key];
						lineExt = c.ToString();
					}
					else
					{
						string[] parts = new string[4]
						{
							lineExt,
							StringHelper.GetInstructionalText("Slash", null),
							null,
							null
						};
						char c = buttonToChar[key];
						parts[2] = c.ToString();
						parts[3] = "";
						lineExt = string.Concat(parts);
					}
				}
				line += lineExt;
				// Rows are 60 pixels apart from y = 110: action rows sit at 110–410, Reset at 470
				// and Exit at 530.
				sb.DrawString(BHRoot.fontMedium, line, new Vector2(175f, 110 + 60 * i), color);
			}
			// Reset and Exit are choices bhbList.Length and bhbList.Length + 1 (6 and 7), which
			// match the switch in Update.
			color = ((list.CurrentChoice == bhbList.Length) ? Color.White : Color.Gray);
			sb.DrawString(BHRoot.fontMedium, "Reset", new Vector2(175f, 110 + 60 * bhbList.Length), color);
			color = ((list.CurrentChoice == bhbList.Length + 1) ? Color.White : Color.Gray);
			sb.DrawString(BHRoot.fontMedium, "Exit", new Vector2(175f, 110 + 60 * (bhbList.Length + 1)), color);
			DrawInstruction(ref sb);
			sb.End();
			base.Draw(gameTime);
		}
	}
}
