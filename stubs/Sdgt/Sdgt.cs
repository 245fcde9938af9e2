// A plain stand-in for the SDG Toolkit, the device layer that reads several USB mice at once; these
// machines have one pointer, so it drives two mice from it: mouse 0 by the pointer, mouse 1 by the
// pointer with Shift held. Each mouse is turned by its DegreeRotation and shows its Text as a label.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Sdgt.Mouse;

namespace Sdgt.Mouse
{
	// One mouse: where it is in the manager's RelativeTo, its label and its turning in degrees.
	public class SdgMouse
	{
		internal Label label = new Label();

		public SdgMouse(int id, Point location) {
			ID = id;
			label.AutoSize = true;
			Location = location;
		}

		public int ID { get; private set; }

		public string Text {
			get { return label.Text; }
			set { label.Text = value; }
		}

		public Point Location {
			get { return label.Location; }
			set { label.Location = value; }
		}

		public int DegreeRotation { get; set; }
	}
}

namespace Sdgt
{
	public enum EmulateSystemMouseModes { Right }

	public delegate void SdgMouseEventHandler(object sender, SdgMouseEventArgs e);

	public class SdgMouseEventArgs : MouseEventArgs
	{
		public SdgMouseEventArgs(int id, MouseButtons button, Point location) : base(button, 1, location.X, location.Y, 0) {
			ID = id;
		}

		public int ID { get; private set; }
	}

	// Makes mice 0 and 1, and turns the program's pointer messages into their events.
	public class SdgManager : Component, IMessageFilter
	{
		private const int WM_MOUSEMOVE = 0x200, WM_LBUTTONDOWN = 0x201, WM_RBUTTONDOWN = 0x204, MK_SHIFT = 4;
		private SdgMouse[] mice = new SdgMouse[2];
		private Control relativeTo;
		private Point last; //Where the pointer was on the screen.

		public event SdgMouseEventHandler MouseMove, MouseDown;

		public SdgManager(IContainer container) {
			container.Add(this);
			// Until the pointer moves, the mice wait one below the other.
			for (int i = 0; i < mice.Length; i++)
				mice[i] = new SdgMouse(i, new Point(150, 140 + 20 * i));
			Application.AddMessageFilter(this);
		}

		// Setting null, as the designer does, keeps the mice made here.
		public SdgMouse[] Mice {
			get { return mice; }
			set { if (value != null) mice = value; }
		}

		public object Keyboards { get; set; }

		public EmulateSystemMouseModes EmulateSystemMouseMode { get; set; }

		public int MouseToFollow { get; set; }

		// Kept as given: the one system pointer is the only input, so it is never parked.
		public Point ParkSystemMouseLocation { get; set; }

		// The control the mice's locations are in; their labels show above its other controls.
		public Control RelativeTo {
			get { return relativeTo; }
			set {
				relativeTo = value;
				foreach (SdgMouse mouse in mice)
					value.Controls.Add(mouse.label);
			}
		}

		public bool PreFilterMessage(ref Message m) {
			bool down = m.Msg == WM_LBUTTONDOWN || m.Msg == WM_RBUTTONDOWN;
			Control control = Control.FromHandle(m.HWnd);
			if ((m.Msg != WM_MOUSEMOVE && !down) || control == null)
				return false;
			int l = m.LParam.ToInt32();
			Point screen = control.PointToScreen(new Point((short) l, (short) (l >> 16)));
			// A label that comes under a still pointer brings a move too; only a real move counts.
			if (!down && screen == last)
				return false;
			last = screen;
			SdgMouse mouse = mice[(m.WParam.ToInt32() & MK_SHIFT) != 0 ? 1 : 0];
			Point p = relativeTo.PointToClient(screen);
			// Turned about the centre of the client area, clockwise on the screen.
			double a = mouse.DegreeRotation * Math.PI / 180, cx = relativeTo.ClientSize.Width / 2.0, cy = relativeTo.ClientSize.Height / 2.0;
			double dx = p.X - cx, dy = p.Y - cy;
			mouse.Location = new Point((int) Math.Round(cx + dx * Math.Cos(a) - dy * Math.Sin(a)), (int) Math.Round(cy + dx * Math.Sin(a) + dy * Math.Cos(a)));
			MouseButtons button = m.Msg == WM_LBUTTONDOWN ? MouseButtons.Left : m.Msg == WM_RBUTTONDOWN ? MouseButtons.Right : MouseButtons.None;
			SdgMouseEventHandler handler = down ? MouseDown : MouseMove;
			if (handler != null)
				handler(this, new SdgMouseEventArgs(mouse.ID, button, mouse.Location));
			return false;
		}

		protected override void Dispose(bool disposing) {
			Application.RemoveMessageFilter(this);
			base.Dispose(disposing);
		}
	}
}
