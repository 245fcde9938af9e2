/*
 * A two-player race game on a Piccolo canvas, where each player uses a separate mouse through the
 * SDG manager. Each mouse move first checks whether both players rest on their own start bar; once
 * both do, the round starts and moves mark targets as hit per player. A round ends when a player
 * has hit all five targets and reaches the opposite bar. Round wins go into a winner table, and a
 * new level sets both mice's rotation to level times 90 degrees. After level 4 the final score
 * shows until both players click, which lifts the game-over block on starting.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Sdgt.Mouse;
using UMD.HCIL.Piccolo;
using UMD.HCIL.Piccolo.Nodes;
using UMD.HCIL.Piccolo.Util;
using UMD.HCIL.Piccolo.Event;
using System.Drawing.Drawing2D;

namespace SDGGame
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private UMD.HCIL.Piccolo.PCanvas canvas;
		private Sdgt.SdgManager sdgManager1;
		private System.ComponentModel.IContainer components;
		//game elements
		private PPath startLeft, startRight;
		private PPath[] targets;
		private PText levelLabel, scoreLeft, scoreRight, gameOver;

		//control logic
		private int currentLevel = 0;
		/// <summary>
		/// Indexed [target, mouse ID]: five targets and two players, cleared at the end of every
		/// round.
		/// </summary>
		private bool[,] hitCounter; //Remembers what target was hit.
		private bool[] gameRestart; //Remembers if the user has clicked for new game.
		private bool gamestarted = false;
		/// <summary>
		/// While true, testForGameStart does nothing, so no round can begin until sdgMouseClick
		/// sees both players click.
		/// </summary>
		private bool gameOverTest = false;
		/// <summary>
		/// Indexed [level, player] over four levels; both players can win the same level.
		/// </summary>
		private bool[,] winner; //An array to keep track of winners.
		/// <summary>
		/// Entries 0 and 1 are the player colors; entry 2 marks a shared state, such as both
		/// players on a start bar or a target hit by both.
		/// </summary>
		private Color[] colors;

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			canvas.Width = 500;
			canvas.Height = 500;
			canvas.PanEventHandler = null;
			colors = new Color[3];
			colors[0] = Color.Navy;
			colors[1] = Color.Orange;
			colors[2] = Color.PaleGreen;
			// The constructor indexes mice 0 and 1, so it needs two mice present.
			sdgManager1.Mice[0].Text = colors[0].Name;
			sdgManager1.Mice[1].Text = colors[1].Name;
			createGameSetup();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.canvas = new UMD.HCIL.Piccolo.PCanvas();
			this.sdgManager1 = new Sdgt.SdgManager(components);
            this.SuspendLayout();
			// 
			// pCanvas1
			// 
			this.canvas.AllowDrop = true;
			this.canvas.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.canvas.BackColor = System.Drawing.Color.White;
			this.canvas.Location = new System.Drawing.Point(0, 0);
			this.canvas.Name = "canvas";
			this.canvas.Size = new System.Drawing.Size(534, 510);
			this.canvas.TabIndex = 0;
			this.canvas.Text = "pCanvas1";
			// 
			// sdgManager1
			// 
			this.sdgManager1.EmulateSystemMouseMode = Sdgt.EmulateSystemMouseModes.Right;
			this.sdgManager1.Keyboards = null;
			this.sdgManager1.Mice = null;
			this.sdgManager1.MouseToFollow = 0;
			this.sdgManager1.ParkSystemMouseLocation = new System.Drawing.Point(350, 350);
			this.sdgManager1.RelativeTo = this;
			this.sdgManager1.MouseMove += new Sdgt.SdgMouseEventHandler(this.sdgMouseMove);
			this.sdgManager1.MouseDown += new Sdgt.SdgMouseEventHandler(this.sdgMouseClick);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(502, 476);
			this.Controls.Add(this.canvas);
			this.Name = "Form1";
			this.Text = "SDG - Race Game";
			this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			Application.Run(new Form1());
		}

		private void Form1_Load(object sender, System.EventArgs e)	{
		}

		/// <summary>
		/// The order matters: start check, then target hits, then the end-of-round test, which can
		/// itself trigger the game-over check.
		/// </summary>
		private void sdgMouseMove(object sender, Sdgt.SdgMouseEventArgs e) {
			testForGameStart();
			if (gamestarted) {
				testForTargetHit(e);
				if (testForGameEnd()) {
					testForGameOver();
				}
			}
		}

		private void testForGameOver() {
			Console.WriteLine(currentLevel);
			// Level 4 is reached after four completed rounds; for example, 3 to 1 colors the text
			// navy, and a 2 to 2 tie uses pale green.
			if (currentLevel == 4) {
				gameOverTest = true;
				int points1 = getPoints(0);
				int points2 = getPoints(1);
				int p = 0;
				if (points1 < points2) p = 1;
				if (points1 == points2) p = 2;
				gameOver.TextBrush = new SolidBrush(colors[p]);
				gameOver.Brush = new SolidBrush(Color.Silver);
				gameOver.Text = "Game Over: " + points1 + " : " + points2;
				gameOver.Visible = true;
				// The reset comes after getPoints, which reads currentLevel, so the final totals
				// are taken first.
				currentLevel = 0;
				for (int i = 0; i < 4; i++) {
					winner[i, 0] = false;
					winner[i, 1] = false;
				}
				scoreLeft.Text = "0";
				scoreRight.Text = "0";
				levelLabel.Text = "Level: 0";
			}
		}

		private bool testForGameEnd() { //Ugly code ahead. Don't look.
			bool win1 = true;
			// Player 0 must have every target flagged and finish on the right bar, the opposite
			// side from where player 0 started.
			for (int i = 0; i < 5; i ++) {
				if (! hitCounter[i,0])
					win1 = false; //Got to hit all targets.
				if (!isMouseOver(sdgManager1.Mice[0].Location.X, sdgManager1.Mice[0].Location.Y, startRight))
					win1 = false; //Got to end game with mouse over start circle
			}
			if (win1)
				winner[currentLevel, 0] = true;

			bool win2 = true;
			for (int i = 0; i < 5; i ++) {
				if (! hitCounter[i,1])
					win2 = false;
				if (!isMouseOver(sdgManager1.Mice[1].Location.X, sdgManager1.Mice[1].Location.Y, startLeft))
					win2 = false;
			}
			if (win2)
				winner[currentLevel, 1] = true;

			// The level is incremented before scoring so the finished round counts; if player 0
			// wins the first round, currentLevel becomes 1 and getPoints(0) returns 1.
			if (win2 || win1) { //Next Level - Reset things
				currentLevel++;
				// Clearing this makes both players return to their start bars before the next
				// round.
				gamestarted = false;
				levelLabel.Text = "Level " + currentLevel;
				scoreLeft.Text = Convert.ToString(getPoints(0));
				scoreRight.Text = Convert.ToString(getPoints(1));
				// The rotation grows by 90 per level: 90 after the first round, 180 after the
				// second.
				sdgManager1.Mice[0].DegreeRotation = currentLevel * 90;
				sdgManager1.Mice[1].DegreeRotation = currentLevel * 90;
				for (int i = 0; i < 5; i ++) {
					targets[i].Brush = new SolidBrush(Color.White);
					hitCounter[i, 0] = false;
					hitCounter[i, 1] = false;
				}
				canvas.BackColor = Color.White;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Counts the wins in levels 0 to currentLevel - 1 only.
		/// </summary>
		private int getPoints(int mouse) {
			int p = 0;
			for (int i = 0; i < currentLevel; i++) {
				if (winner[i, mouse])
					p++;
			}
			return p;
		}

		private void testForTargetHit(Sdgt.SdgMouseEventArgs e) {
			for (int i = 0; i < 5; i ++)
				if (isMouseOver(e.X, e.Y, targets[i])) {
					// The event ID is used directly as the second hitCounter index, so only IDs 0
					// and 1 fit.
					int id = e.ID;
					hitCounter[i, id] = true;

					int other = 0;
					if (id == 0) other = 1;
					// A target hit by both players turns pale green; otherwise it takes the
					// hitter's color.
					if (hitCounter[i, other])
						targets[i].Brush = new SolidBrush(colors[2]);
					else
						targets[i].Brush = new SolidBrush(colors[id]);
				}
		}

		private void testForGameStart() {
			bool onStart1=false, onStart2=false;
			if (!gameOverTest) {
				if (isMouseOver(sdgManager1.Mice[0].Location.X, sdgManager1.Mice[0].Location.Y, startLeft)) {
					startLeft.Brush = new SolidBrush(colors[2]);
					onStart1 = true;
				} else startLeft.Brush = new SolidBrush(colors[0]);
				if (isMouseOver(sdgManager1.Mice[1].Location.X, sdgManager1.Mice[1].Location.Y, startRight)) {
					startRight.Brush = new SolidBrush(colors[2]);
					onStart2 = true;
				} else startRight.Brush = new SolidBrush(colors[1]);

				// Both players must be on their own bars during the same move event; player 0 uses
				// the left bar and player 1 the right.
				if (onStart1) {
					if (onStart2) {
						gamestarted = true;
						canvas.BackColor = Color.Silver;
					}
				}
			}
		}

		//The following methods are part of setting the game up and reporting the winners.
		//They have nearly nothing to do with the SDG Object itself.	
		private void createGameSetup() {
			// Four levels match the currentLevel == 4 game-over test.
			winner = new bool[4, 2];
			gameRestart = new bool[2];
			gameOverTest = false;

			levelLabel = new PText("Level " + currentLevel);
			levelLabel.Scale = 1.5F;
			canvas.Layer.AddChild(levelLabel);

			scoreLeft = new PText("0");
			scoreLeft.TextBrush = new SolidBrush(colors[0]);
			scoreLeft.Scale = 2;
			scoreLeft.TranslateBy(100, 0);
			canvas.Layer.AddChild(scoreLeft);

			scoreRight = new PText("0");
			scoreRight.TextBrush = new SolidBrush(colors[1]);
			scoreRight.Scale = 2;
			scoreRight.TranslateBy(150, 0);
			canvas.Layer.AddChild(scoreRight);

			// The bars span x 50 to 100 and x 400 to 450, with y from 50 to 450; the targets lie
			// between them.
			startLeft = PPath.CreateRectangle(50, 50, 50, 400);
			startLeft.Brush = new SolidBrush(colors[0]);
			canvas.Layer.AddChild(startLeft);

			startRight = PPath.CreateRectangle(400, 50, 50, 400);
			startRight.Brush = new SolidBrush(colors[1]);
			canvas.Layer.AddChild(startRight);

			targets = new PPath[5];
			hitCounter = new bool[5,2];
			PPath temp = PPath.CreateEllipse(110,80,50,50);
			temp.Brush = new SolidBrush(Color.White);
			targets[0] = temp;
			canvas.Layer.AddChild(temp);

			temp = PPath.CreateEllipse(170,180,50,50);
			temp.Brush = new SolidBrush(Color.White);
			targets[1] = temp;
			canvas.Layer.AddChild(temp);

			temp = PPath.CreateEllipse(180,300,50,50);
			temp.Brush = new SolidBrush(Color.White);
			targets[2] = temp;
			canvas.Layer.AddChild(temp);

			temp = PPath.CreateEllipse(320,380,50,50);
			temp.Brush = new SolidBrush(Color.White);
			targets[3] = temp;
			canvas.Layer.AddChild(temp);

			temp = PPath.CreateEllipse(250,250,50,50);
			temp.Brush = new SolidBrush(Color.White);
			targets[4] = temp;
			canvas.Layer.AddChild(temp);

			gameOver = new PText("Game Over");
			gameOver.Scale = 3;
			gameOver.TranslateBy(10, 50);
			gameOver.Visible = false;
			canvas.Layer.AddChild(gameOver);
		}

		private bool isMouseOver(int x, int y, PNode node) {
			// The mouse point becomes a 1 by 1 rectangle, so a hit means the node's bounds
			// intersect that pixel.
			RectangleF mouse = new RectangleF(new PointF(x, y), new SizeF(1,1));
			if (node.Intersects(mouse)) {
				return true;
			} else
				return false;
		}

		private void sdgMouseClick(object sender, Sdgt.SdgMouseEventArgs e) {
			//when the game is over, we need to restart, so we look for clicks only then.
			if (gameOver.Visible)
				gameRestart[e.ID] = true;
			
			// Clicks count only while the game-over text is visible, so a restart needs a click
			// from each player after the game ends.
			if (gameRestart[0] && gameRestart[1])
			{
				gameOver.Visible = false;
				gameOverTest = false;
				gameRestart[0] = false;
				gameRestart[1] = false;
			}
		}	
	}
}
