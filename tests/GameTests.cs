/*
 * Plays the real Form1 through its own SdgManager by handing the manager's message filter built
 * pointer messages on the canvas's handle, then reads Form1's private fields by reflection to
 * check colours, texts and turns. Each test gets a new shown form, which Dispose closes. send
 * undoes the mouse's current turn, so each mouse lands on the game point a test names.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Sdgt;
using UMD.HCIL.Piccolo;
using UMD.HCIL.Piccolo.Nodes;
using Xunit;

namespace SDGGame.Tests
{
	// Plays the real Form1 through its own SdgManager, handing its message filter the pointer's messages.
	public class GameTests : IDisposable
	{
		/// <summary>
		/// Game points: mouse 0 starts on leftBar and mouse 1 on rightBar, and a round is won by
		/// touching all five targets and then the other player's bar.
		/// </summary>
		private static readonly Point leftBar = new Point(95, 250), rightBar = new Point(425, 250);
		private static readonly Point[] targets = { new Point(135, 105), new Point(195, 205), new Point(205, 325), new Point(345, 405), new Point(275, 275) };
		private Form1 form = new Form1();
		private SdgManager manager;

		public GameTests() {
			form.Show();
			manager = field<SdgManager>("sdgManager1");
		}

		public void Dispose() {
			form.Dispose();
		}

		/// <summary>
		/// GetField returns null for an unknown name, so a misspelt field fails here with a
		/// NullReferenceException.
		/// </summary>
		private T field<T>(string name) {
			return (T) typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		private Color colour(PNode node) {
			return ((SolidBrush) node.Brush).Color;
		}

		// Sends the message of the pointer point that puts the mouse at the game's point, as the mouse is turned.
		private void send(int message, int mouse, Point at) {
			// Turning by minus the mouse's angle about the same centre undoes the manager's turn.
			// For example, at 90 degrees in a 500 by 500 client, (425, 250) is sent as (250, 75),
			// and the manager turns that back to (425, 250).
			double a = -manager.Mice[mouse].DegreeRotation * Math.PI / 180, cx = form.ClientSize.Width / 2.0, cy = form.ClientSize.Height / 2.0;
			double dx = at.X - cx, dy = at.Y - cy;
			int x = (int) Math.Round(cx + dx * Math.Cos(a) - dy * Math.Sin(a)), y = (int) Math.Round(cy + dx * Math.Sin(a) + dy * Math.Cos(a));
			// A wParam of 4 is the Shift flag, which selects mouse 1; lParam packs y into the high
			// word and x into the low one, the way the filter unpacks them.
			Message m = Message.Create(field<PCanvas>("canvas").Handle, message, (IntPtr) (mouse * 4), (IntPtr) ((y << 16) | x));
			manager.PreFilterMessage(ref m);
		}

		private void move(int mouse, Point at) {
			send(0x200, mouse, at);
		}

		private void startRound() {
			move(0, leftBar);
			move(1, rightBar);
		}

		/// <summary>
		/// Each character is the ID of the mouse that wins that round.
		/// </summary>
		private void winRounds(string winners) {
			foreach (char c in winners) {
				int mouse = c - '0';
				startRound();
				foreach (Point target in targets)
					move(mouse, target);
				move(mouse, mouse == 0 ? rightBar : leftBar);
			}
		}

		[Fact]
		public void BothPlayersOnTheirBarsStartARound() {
			move(0, leftBar);
			Assert.Equal(Color.PaleGreen, colour(field<PPath>("startLeft")));
			Assert.Equal(Color.White, field<PCanvas>("canvas").BackColor);
			move(1, rightBar);
			Assert.Equal(Color.PaleGreen, colour(field<PPath>("startRight")));
			Assert.Equal(Color.Silver, field<PCanvas>("canvas").BackColor);
		}

		[Fact]
		public void TargetsTakeTheColourOfWhoTouchedThemInARunningRound() {
			PPath[] nodes = field<PPath[]>("targets");
			// Before both players are on their bars, a touch leaves the target white.
			move(0, targets[0]);
			Assert.Equal(Color.White, colour(nodes[0]));
			startRound();
			move(0, targets[0]);
			move(1, targets[1]);
			move(0, targets[2]);
			// A touch by mouse 1 on a target mouse 0 already holds is expected to turn it
			// PaleGreen.
			move(1, new Point(targets[2].X + 5, targets[2].Y));
			Assert.Equal(Color.Navy, colour(nodes[0]));
			Assert.Equal(Color.Orange, colour(nodes[1]));
			Assert.Equal(Color.PaleGreen, colour(nodes[2]));
		}

		[Fact]
		public void AllFiveTargetsAndTheOppositeBarWinARound() {
			StringWriter output = new StringWriter();
			// This captures what Form1 writes to the console when a round is won.
			Console.SetOut(output);
			startRound();
			for (int i = 0; i < 4; i++)
				move(0, targets[i]);
			// With only four targets touched, reaching the bar leaves the level at 0.
			move(0, rightBar);
			Assert.Equal("Level 0", field<PText>("levelLabel").Text);
			move(0, targets[4]);
			move(0, rightBar);
			Assert.Equal("Level 1", field<PText>("levelLabel").Text);
			Assert.Equal("1", field<PText>("scoreLeft").Text);
			Assert.Equal("0", field<PText>("scoreRight").Text);
			Assert.Equal("1", output.ToString().Trim());
			Assert.Equal(90, manager.Mice[0].DegreeRotation);
			Assert.Equal(90, manager.Mice[1].DegreeRotation);
			Assert.Equal(Color.White, field<PCanvas>("canvas").BackColor);
			Assert.Equal(Color.White, colour(field<PPath[]>("targets")[4]));
			// Until both are back on their own bars, touches don't count.
			move(1, targets[4]);
			Assert.Equal(Color.White, colour(field<PPath[]>("targets")[4]));
		}

		[Theory]
		[InlineData("0001", "Game Over: 3 : 1", "Navy")]
		[InlineData("0101", "Game Over: 2 : 2", "PaleGreen")]
		public void TheFourthRoundEndsTheGame(string winners, string text, string winnerColour) {
			winRounds(winners);
			PText gameOver = field<PText>("gameOver");
			Assert.True(gameOver.Visible);
			Assert.Equal(text, gameOver.Text);
			Assert.Equal(Color.FromName(winnerColour), ((SolidBrush) gameOver.TextBrush).Color);
			Assert.Equal(Color.Silver, colour(gameOver));
			// When the game ends, the scores and the level label are reset.
			Assert.Equal("0", field<PText>("scoreLeft").Text);
			Assert.Equal("0", field<PText>("scoreRight").Text);
			Assert.Equal("Level: 0", field<PText>("levelLabel").Text);
			move(1, rightBar);
			Assert.Equal(Color.Orange, colour(field<PPath>("startRight")));
		}

		[Fact]
		public void EachPlayerClicksForANewGame() {
			winRounds("1111");
			// A click from one player alone leaves the game-over text shown.
			send(0x201, 0, targets[0]);
			Assert.True(field<PText>("gameOver").Visible);
			send(0x201, 1, targets[1]);
			Assert.False(field<PText>("gameOver").Visible);
			move(1, rightBar);
			Assert.Equal(Color.PaleGreen, colour(field<PPath>("startRight")));
		}
	}
}
