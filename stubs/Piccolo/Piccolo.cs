// A small replacement for Piccolo.NET, the zoomable user interface toolkit the game draws with; no
// registry serves it. It holds only the members Form1 uses: a canvas that paints the visible nodes of
// its layer over its BackColor, filled and outlined paths, and text, each with its own transform.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using UMD.HCIL.Piccolo.Event;
using UMD.HCIL.Piccolo.Util;

namespace UMD.HCIL.Piccolo.Util
{
	// What a node paints with.
	public class PPaintContext
	{
		public PPaintContext(Graphics graphics) {
			Graphics = graphics;
		}

		public Graphics Graphics { get; private set; }
	}
}

namespace UMD.HCIL.Piccolo.Event
{
	// The canvas's panning; this replacement pans nothing.
	public class PPanEventHandler
	{
	}
}

namespace UMD.HCIL.Piccolo
{
	// A control that paints its BackColor, then its layer's visible nodes in the order they were added.
	public class PCanvas : Control
	{
		public PCanvas() {
			DoubleBuffered = true;
			Layer = new PLayer();
			Layer.canvas = this;
		}

		public PLayer Layer { get; private set; }

		public PPanEventHandler PanEventHandler { get; set; }

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			Layer.fullPaint(new PPaintContext(e.Graphics));
		}
	}

	// Something that is drawn: its shape in its own coordinates, a brush to fill it and a transform.
	public class PNode
	{
		internal PCanvas canvas; //The canvas to repaint when something visible changes.
		protected GraphicsPath path = new GraphicsPath();
		private Matrix matrix = new Matrix();
		private Brush brush;
		private float scale = 1;
		private bool visible = true;

		public Brush Brush {
			get { return brush; }
			set { brush = value; invalidate(); }
		}

		// Scales about the node's origin.
		public float Scale {
			get { return scale; }
			set {
				matrix.Scale(value / scale, value / scale);
				scale = value;
				invalidate();
			}
		}

		public bool Visible {
			get { return visible; }
			set { visible = value; invalidate(); }
		}

		// Moves the node in its own, scaled coordinates.
		public void TranslateBy(float dx, float dy) {
			matrix.Translate(dx, dy);
			invalidate();
		}

		// True where the rectangle meets the node's shape itself, not just its bounds.
		public bool Intersects(RectangleF rectangle) {
			using (Region region = new Region(path)) {
				region.Transform(matrix);
				return region.IsVisible(rectangle);
			}
		}

		protected void invalidate() {
			if (canvas != null)
				canvas.Invalidate();
		}

		internal void fullPaint(PPaintContext context) {
			if (!visible)
				return;
			GraphicsState state = context.Graphics.Save();
			context.Graphics.MultiplyTransform(matrix);
			Paint(context);
			context.Graphics.Restore(state);
		}

		protected virtual void Paint(PPaintContext context) {
			if (brush != null)
				context.Graphics.FillPath(brush, path);
		}
	}

	public class PLayer : PNode
	{
		private List<PNode> children = new List<PNode>();

		public void AddChild(PNode child) {
			children.Add(child);
			child.canvas = canvas;
			invalidate();
		}

		protected override void Paint(PPaintContext context) {
			foreach (PNode child in children)
				child.fullPaint(context);
		}
	}
}

namespace UMD.HCIL.Piccolo.Nodes
{
	// A shape, filled with Brush and outlined with a black one-pixel pen.
	public class PPath : PNode
	{
		public static PPath CreateRectangle(float x, float y, float width, float height) {
			PPath node = new PPath();
			node.path.AddRectangle(new RectangleF(x, y, width, height));
			return node;
		}

		public static PPath CreateEllipse(float x, float y, float width, float height) {
			PPath node = new PPath();
			node.path.AddEllipse(x, y, width, height);
			return node;
		}

		protected override void Paint(PPaintContext context) {
			base.Paint(context);
			context.Graphics.DrawPath(Pens.Black, path);
		}
	}

	// Text drawn with TextBrush; Brush, when set, fills the text's measured bounds behind it.
	public class PText : PNode
	{
		private string text;
		private Brush textBrush = Brushes.Black;

		public PText(string text) {
			Text = text;
		}

		public string Text {
			get { return text; }
			set {
				text = value;
				path.Reset();
				path.AddRectangle(new Rectangle(Point.Empty, TextRenderer.MeasureText(text, Control.DefaultFont)));
				invalidate();
			}
		}

		public Brush TextBrush {
			get { return textBrush; }
			set { textBrush = value; invalidate(); }
		}

		protected override void Paint(PPaintContext context) {
			base.Paint(context);
			context.Graphics.DrawString(text, Control.DefaultFont, textBrush, 0, 0);
		}
	}
}
