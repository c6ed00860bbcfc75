/*
 * An AppKit control that shows one sprite as an enlarged grid of palette-coloured cells and edits
 * it with the mouse. A press records a start cell, drags record an end cell, and the release
 * commits the shape chosen by Mode. While dragging, DrawRect previews that shape by calling the
 * shared line, rectangle and ellipse routines with a graphics context; a commit calls the same
 * routines with null, so SpritePlot writes into the sprite instead. Point and flood fill modes
 * change the sprite directly on press or drag. Each edit, including the context menu's
 * whole-sprite transforms, first calls SaveUndo, which snapshots the sprite and raises
 * SpriteEdited.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using AppKit;
using CoreGraphics;
using Foundation;

namespace SpriteEd
{
	[Register("NSSpriteEdit")]
	public class NSSpriteEdit : NSControl
	{
		public enum DrawingMode
		{
			Point, Line, Rect, FilledRect, Circle, FilledCircle, Ellipse, FilledEllipse, FloodFill
		}

		/// <summary>
		/// The sprite being edited; Undo restores into this same object with CopyFrom rather than
		/// replacing the reference.
		/// </summary>
		private Sprite		m_sprite;
		/// <summary>
		/// Snapshots pushed by SaveUndo, newest on top; each push is paired with one RegisterUndo
		/// call, and each Undo pops one.
		/// </summary>
		private Stack<Sprite>	m_undo;
		/// <summary>
		/// Start cell of the current press; UInt32.MaxValue means no press is active or the press
		/// began outside the sprite.
		/// </summary>
		private uint		m_sx, m_sy;
		/// <summary>
		/// End cell of the current drag, also UInt32.MaxValue when unset; DrawRect previews a shape
		/// only when all four coordinates are set.
		/// </summary>
		private uint		m_ex, m_ey;
		/// <summary>
		/// True once the current point drag has taken its snapshot.
		/// </summary>
		private bool		m_pointsSaved;

		private NSMenu		m_menu;

		public Sprite Sprite
		{
			get
			{
				return m_sprite;
			}
			set
			{
				// Undo history is cleared next because its snapshots belong to the previous
				// sprite, and Undo would copy them over the new one.
				m_sprite = value;
				ClearUndo();
				NeedsDisplay = true;
			}
		}

		public DrawingMode Mode { private get; set; }
		public Palette Palette { private get; set; }
		/// <summary>
		/// A palette index written into sprite cells, not an RGB colour; Palette turns it into a
		/// Colour for drawing.
		/// </summary>
		public uint Colour { private get; set; }
		public event EventHandler SpriteEdited;
        
		public bool DoubleWidth { get; set; }
		public bool DoubleHeight { get; set; }

		public void OnSpriteEdited(EventArgs e)
		{
			// Copying the handler to a local means a subscriber removed between the null test and
			// the call cannot cause a null invocation.
			var handler = SpriteEdited;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		public NSSpriteEdit()
		{
			Init();
		}

		// Called when created from unmanaged code
		public NSSpriteEdit(IntPtr handle) : base(handle)
		{
			Init();
		}

		// Called when created directly from a XIB file
		[Export("initWithFrame:")]
		public NSSpriteEdit(CGRect frameRect) : base(frameRect)
		{
			Init();
		}

		/// <summary>
		/// Shared by all three constructors: marks the drag coordinates unset, builds the context
		/// menu, and asks for a layer redrawn only when NeedsDisplay is set.
		/// </summary>
		private void Init()
		{
			m_undo = new Stack<Sprite>();

			m_sx = m_sy = m_ex = m_ey = UInt32.MaxValue;

			m_menu = new NSMenu();
			m_menu.AddItem(new NSMenuItem("Flip Horizontal", new EventHandler(OnMenuFlipHorizontal)));
			m_menu.AddItem(new NSMenuItem("Flip Vertical", new EventHandler(OnMenuFlipVertical)));
			m_menu.AddItem(new NSMenuItem("Scroll Up", new EventHandler(OnMenuScrollUp)));
			m_menu.AddItem(new NSMenuItem("Scroll Down", new EventHandler(OnMenuScrollDown)));
			m_menu.AddItem(new NSMenuItem("Scroll Left", new EventHandler(OnMenuScrollLeft)));
			m_menu.AddItem(new NSMenuItem("Scroll Right", new EventHandler(OnMenuScrollRight)));
			m_menu.AddItem(new NSMenuItem("Drop Shadow", new EventHandler(OnMenuDropShadow)));
			m_menu.AddItem(new NSMenuItem("Edge", new EventHandler(OnMenuEdge)));
            
			Menu = m_menu;

            WantsLayer = true;
			LayerContentsRedrawPolicy = NSViewLayerContentsRedrawPolicy.OnSetNeedsDisplay;
		}

		/// <summary>
		/// Screen width of one sprite cell. The sprite is fitted into a square the size of the
		/// frame's shorter side, counting a doubled axis twice, and the doubled axis then gets
		/// twice the base block. Example: an 8x8 sprite with only DoubleWidth in a 256x256 frame
		/// gives widths 16 and 8, blocks 16 and 32, base 16, so X is 32 and BlockSizeY is 16,
		/// filling 256x128.
		/// </summary>
		uint BlockSizeX
		{
			get
			{
				var width =  m_sprite.Width * (uint)(DoubleWidth ? 2 : 1);
				var height = m_sprite.Height * (uint)(DoubleHeight ? 2 : 1);
                var min = (uint)Math.Min(Frame.Width, Frame.Height);
				var bx = min / width;
				var by = min / height;
				var block = Math.Min(bx, by);
                if (DoubleWidth ^ DoubleHeight)
				{
                    if (DoubleWidth)
                    {
                        return block * 2;
                    }
                    return block;
                }
                
                // Reached when both flags match: both set doubles the block, neither leaves it as
                // it is.
                return block * (uint)(DoubleWidth ? 2 : 1);
			}
		}

		/// <summary>
		/// Mirrors BlockSizeX but doubles only when DoubleHeight is the single set flag; the last
		/// line tests DoubleWidth, which equals DoubleHeight whenever it is reached.
		/// </summary>
		uint BlockSizeY
		{
			get
			{
				var width =  m_sprite.Width * (uint)(DoubleWidth ? 2 : 1);
				var height = m_sprite.Height * (uint)(DoubleHeight ? 2 : 1);
				var min = (uint)Math.Min(Frame.Width, Frame.Height);
				var bx = min / width;
				var by = min / height;
				var block = Math.Min(bx, by);
                if (DoubleWidth ^ DoubleHeight)
                {
                    if (DoubleHeight)
                    {
                        return block * 2;
                    }
                    return block;
                }
                
                return block * (uint)(DoubleWidth ? 2 : 1);
			}
		}

		/// <summary>
		/// Null until the view is in a window whose delegate is an NSSpriteEditWindowDelegate, so
		/// SaveUndo and ClearUndo do nothing before then.
		/// </summary>
		NSSpriteEditWindowDelegate Delegate
		{
			get
			{
				NSSpriteEditWindowDelegate d = null;
				if (Window != null && Window.Delegate != null)
				{
					d = Window.Delegate as NSSpriteEditWindowDelegate;
				}
				return d;
			}
		}

		/// <summary>
		/// Must run before the sprite changes, because it copies the current state. Without a
		/// delegate nothing is pushed, nothing is registered and SpriteEdited is not raised, so the
		/// stack and the undo manager stay the same length.
		/// </summary>
		public void SaveUndo(string action)
		{
			NSSpriteEditWindowDelegate d = Delegate;
			if (d != null)
			{
				m_undo.Push(new Sprite(m_sprite));
                
				d.UndoManager.SetActionName(action);
				d.UndoManager.RegisterUndo(this, Undo);
                
				OnSpriteEdited(new EventArgs());
			}
		}

		/// <summary>
		/// Clears the undo manager and the snapshot stack together, and only when a delegate
		/// exists, so the two stay paired.
		/// </summary>
		private void ClearUndo()
		{
			NSSpriteEditWindowDelegate d = Delegate;
			if (d != null)
			{
				d.UndoManager.RemoveAllActions();
				m_undo.Clear();
			}
		}

		/// <summary>
		/// The callback registered by SaveUndo: it pops the newest snapshot and copies it into the
		/// current sprite in place. It redraws but does not raise SpriteEdited.
		/// </summary>
		public void Undo(NSObject ignored)
		{
			Sprite sprite = m_undo.Pop();
			m_sprite.CopyFrom(sprite);
			NeedsDisplay = true;
		}
        
		/// <summary>
		/// Outlines one cell in white. Sprite rows count down from the top while view y grows
		/// upward, so the top edge is Frame.Height - y * sy; with a 32-pixel block in a 256-high
		/// frame, row 0 spans y 256 down to 224.
		/// </summary>
		private void DrawGrid(CGContext context, uint x, uint y)
		{
			uint sx = BlockSizeX;
			uint sy = BlockSizeY;

			var colour = new Colour(255, 255, 255);

			x *= sx;
			y = (uint)Frame.Height - (y * sy);

			DrawLine(context, x, y, x + sx, y, colour);
			DrawLine(context, x + sx, y, x + sx, y - sy, colour);
			DrawLine(context, x + sx, y - sy, x, y - sy, colour);
			DrawLine(context, x, y - sy, x, y, colour);
		}
        
		/// <summary>
		/// Fills a cell's inside, starting one pixel in from its left and bottom edges so the grid
		/// lines stay visible. Example: row 0 with sy 32 in a 256-high frame has its bottom at 224,
		/// giving a 31x31 box from 225.
		/// </summary>
		private void DrawCell(CGContext context, uint x, uint y, Colour colour)
		{
			uint sx = BlockSizeX;
			uint sy = BlockSizeY;

			x *= sx;
			y = (uint)Frame.Height - ((y + 1) * sy);

			var aBox = new CGRect(x + 1, y + 1, sx - 1, sy - 1);

			DrawFilledRect(context, aBox, colour);
		}

		private void DrawFilledRect(CGContext context, CGRect rect, Colour colour)
		{
			// A new CGColor is made for each call and disposed once the fill is done.
			CGColor c = Util.ColourCG(colour);
             
			context.SetFillColor(c);
			context.FillRect(rect);

			c.Dispose();
		}

		private void DrawLine(CGContext context, uint x1, uint y1, uint x2, uint y2, Colour colour)
		{
			CGColor c = Util.ColourCG(colour);

			context.SetLineWidth(1.0f);
			context.SetStrokeColor(c);

			context.MoveTo(x1, y1);
			context.AddLineToPoint(x2, y2);
			context.DrawPath(CGPathDrawingMode.Stroke);

			c.Dispose();
		}

		/// <summary>
		/// The single plotting step for the shape routines: with a context it previews the cell in
		/// its palette colour, with null it stores Colour in the sprite. Cells outside the sprite
		/// are skipped, so shapes may run past its edges.
		/// </summary>
		private void SpritePlot(CGContext context, int x, int y, uint colour)
		{
			if (x >= 0 && x < m_sprite.Width
				&& y >= 0 && y < m_sprite.Height)
			{
				if (context != null)
				{
					DrawCell(context, (uint)x, (uint)y, Palette[colour]);
				}
				else
				{
					m_sprite[(uint)x, (uint)y] = colour;
				}
			}
		}
        
		/// <summary>
		/// Orders start and end into low and high corners, so loops can count upward whichever way
		/// the drag went.
		/// </summary>
		private void RankCoords(out int x1, out int y1, out int x2, out int y2)
		{
			x1 = (int)Math.Min(m_sx, m_ex);
			y1 = (int)Math.Min(m_sy, m_ey);
			x2 = (int)Math.Max(m_sx, m_ex);
			y2 = (int)Math.Max(m_sy, m_ey);
		}
        
		/// <summary>
		/// Recursive four-way fill of the connected cells equal to bg, starting at the clicked
		/// cell. The test against Colour stops at once when bg already equals Colour; without it,
		/// freshly filled cells would still match bg and the recursion would never end.
		/// </summary>
		private void FloodFill(int x, int y, uint bg)
		{
			if (x >= 0 && x < m_sprite.Width
				&& y >= 0 && y < m_sprite.Height
				&& m_sprite[(uint)x, (uint)y] != Colour
				&& m_sprite[(uint)x, (uint)y] == bg)
			{
				m_sprite[(uint)x, (uint)y] = Colour;
				FloodFill(x - 1, y, bg);
				FloodFill(x + 1, y, bg);
				FloodFill(x, y - 1, bg);
				FloodFill(x, y + 1, bg);                
			}
		}
        
		/// <summary>
		/// Integer Bresenham line from the start to the end cell. The axis with the larger distance
		/// advances every step; d is the error term, d1 is added when only that axis moves and d2
		/// when the other axis also moves. Example: (0,0) to (4,2) gives d 0, d1 4, d2 -4 and plots
		/// (0,0), (1,0), (2,1), (3,1), (4,2).
		/// </summary>
		private void DrawSpriteLine(CGContext context)
		{
			int dx = (int)m_ex - (int)m_sx;
			int dy = (int)m_ey - (int)m_sy;
            
			sbyte ix = (sbyte)Math.Sign(dx);
			sbyte iy = (sbyte)Math.Sign(dy);

			dx = Math.Abs(dx);
			dy = Math.Abs(dy);

			int d, d1, d2;
			bool steep;

			if (dy > dx)
			{
				steep = true;
				d = dx * 2 - dy;
				d1 = dx * 2;
				d2 = (dx - dy) * 2;
			}
			else
			{
				steep = false;
				d = dy * 2 - dx;
				d1 = dy * 2;
				d2 = (dy - dx) * 2;
			}

			int x = (int)m_sx;
			int y = (int)m_sy;
			SpritePlot(context, x, y, Colour);
            
			if (steep)
			{
				// The major axis moves exactly one cell per step, so y always lands on m_ey and
				// the loop ends there.
				for (; y != m_ey; )
				{
					if (d <= 0)
					{
						d += d1;
						y += iy;
					}
					else
					{
						d += d2;
						y += iy;
						x += ix;
					}
					SpritePlot(context, x, y, Colour);
				}                
			}
			else
			{
				for (; x != m_ex; )
				{
					if (d <= 0)
					{
						d += d1;
						x += ix;
					}
					else
					{
						d += d2;
						y += iy;
						x += ix;
					}
					// The same preview-or-commit choice as SpritePlot, made inline; every cell
					// here lies between the two endpoints, which SpritePositionFromEvent kept
					// inside the sprite.
					if (context != null)
					{
						DrawCell(context, (uint)x, (uint)y, Palette[Colour]);
					}
					else
					{
						m_sprite[(uint)x, (uint)y] = Colour;
					}
				}
			}
		}
        
		/// <summary>
		/// Filled mode plots every cell in the bounding box; outline mode plots the top and bottom
		/// rows and then the left and right columns, so corner cells are plotted twice with the
		/// same value.
		/// </summary>
		private void DrawSpriteRect(CGContext context, bool fill)
		{
			int x1, y1, x2, y2;
            
			RankCoords(out x1, out y1, out x2, out y2);
            
			if (fill)
			{
				for (int x = x1; x <= x2; x++)
				{
					for (int y = y1; y <= y2; y++)
					{
						SpritePlot(context, x, y, Colour);
					}
				}
			}
			else
			{
				for (int x = x1; x <= x2; x++)
				{
					SpritePlot(context, x, y1, Colour);
					SpritePlot(context, x, y2, Colour);
				}
                
				for (int y = y1; y <= y2; y++)
				{
					SpritePlot(context, x1, y, Colour);
					SpritePlot(context, x2, y, Colour);
				}
			}
		}

		/// <summary>
		/// The start cell is the centre, and each radius is the distance to the end cell plus one;
		/// a circle uses the larger radius on both axes. The angle sweeps 0 to pi in one-degree
		/// steps, sin giving the horizontal offset and cos the vertical one, from +dy down to -dy,
		/// and each step plots the mirrored pair or the span between them. Example: centre (4,4)
		/// and end (6,5) give radii 3 and 2, so angle 0 plots (4,6) and pi/2 plots (1,4) and (7,4).
		/// </summary>
		private void DrawSpriteEllipse(CGContext context, bool circle, bool fill)
		{
			double dx = Math.Abs((double)m_sx - m_ex) + 1;
			double dy = Math.Abs((double)m_sy - m_ey) + 1;

			if (circle)
			{
				dx = Math.Max(dx, dy);
				dy = dx;
			}

			for (double i = 0; i <= Math.PI; i += 1.0/180.0*Math.PI)
			{
				// The cast truncates toward zero, so offsets round inward.
				int x = (int)(Math.Sin(i) * dx);
				int y = (int)(Math.Cos(i) * dy);

				if (fill)
				{
					for (int j = -x; j <= x; j++)
					{
						SpritePlot(context, (int)m_sx + j, (int)m_sy + y, Colour);
					}
				}
				else
				{
					SpritePlot(context, (int)m_sx + x, (int)m_sy + y, Colour);
					SpritePlot(context, (int)m_sx - x, (int)m_sy + y, Colour);
				}
			}
		}

		/// <summary>
		/// Clears the dirty area to black, clips to it, draws the grid and colour of every cell,
		/// then overlays the shape being dragged. Point and flood fill modes get no preview because
		/// they change the sprite directly.
		/// </summary>
		public override void DrawRect(CGRect dirtyRect)
		{
			base.DrawRect(dirtyRect);
            
			if (m_sprite != null)
			{
				CGContext c = NSGraphicsContext.CurrentContext.GraphicsPort;
                
				DrawFilledRect(c, dirtyRect, new Colour());
                
				c.ClipToRect(dirtyRect);
                
				for (uint x = 0; x < m_sprite.Width; x++)
				{
					for (uint y = 0; y < m_sprite.Height; y++)
					{
						DrawGrid(c, x, y);
						DrawCell(c, x, y, Palette[m_sprite[x, y]]);
					}
				}

				// Both corners are set only after a drag has reached a cell inside the sprite.
				if (m_sx != UInt32.MaxValue
					&& m_sy != UInt32.MaxValue
					&& m_ex != UInt32.MaxValue
					&& m_ey != UInt32.MaxValue)
				{
					switch (Mode)
					{
					case DrawingMode.Line:
						DrawSpriteLine(c);
						break;
					case DrawingMode.Rect:
						DrawSpriteRect(c, false);
						break;
					case DrawingMode.FilledRect:
						DrawSpriteRect(c, true);
						break;
					case DrawingMode.Circle:
						DrawSpriteEllipse(c, true, false);
						break;
					case DrawingMode.FilledCircle:
						DrawSpriteEllipse(c, true, true);
						break;
					case DrawingMode.Ellipse:
						DrawSpriteEllipse(c, false, false);
						break;
					case DrawingMode.FilledEllipse:
						DrawSpriteEllipse(c, false, true);
						break;
					}
				}
			}
		}

		public override bool AcceptsFirstResponder()
		{
			return true;
		}

		/// <summary>
		/// Converts the event's window location to view coordinates, divides by the block sizes and
		/// flips y so row 0 is at the top. Example: blocks of 32 in a 256-high frame map point (70,
		/// 200) to cell (2, 1). Outside the sprite both outputs become UInt32.MaxValue, and since
		/// callers pass the drag fields directly, a press or drag off the sprite marks them unset.
		/// </summary>
		private bool SpritePositionFromEvent(NSEvent theEvent, out uint x, out uint y)
		{
			bool inside = false;
            
			CGPoint p = ConvertPointFromView(theEvent.LocationInWindow, null);
			x = (uint)p.X / BlockSizeX;
			y = (uint)(Frame.Height - p.Y) / BlockSizeY;
			if (x < m_sprite.Width
				&& y < m_sprite.Height)
			{
				inside = true;
			}
			else
			{
				x = UInt32.MaxValue;
				y = UInt32.MaxValue;
			}
            
			return inside;
		}
        
		/// <summary>
		/// Records the start cell. Point mode paints at once; flood fill snapshots and fills; the
		/// shape modes only remember the start for the drag and release.
		/// </summary>
		public override void MouseDown(NSEvent theEvent)
		{
			base.MouseDown(theEvent);

			if (SpritePositionFromEvent(theEvent, out m_sx, out m_sy))
			{
				switch (Mode)
				{
				case DrawingMode.Point:
					if (m_sprite[m_sx, m_sy] != Colour)
					{
						// Snapshot only when the click changes a cell. Dragged points share it,
						// or take one at their first change when the click changed nothing.
						SaveUndo("draw points");
						m_pointsSaved = true;
						m_sprite[m_sx, m_sy] = Colour;
						NeedsDisplay = true;
					}
					break;
				case DrawingMode.FloodFill:
					SaveUndo("fill");
					// The clicked cell's current value is the colour being replaced.
					FloodFill((int)m_sx, (int)m_sy, m_sprite[m_sx, m_sy]);
					NeedsDisplay = true;
					break;
				}
			}
		}
        
		/// <summary>
		/// Updates the end cell on each move. Shape modes only redraw to refresh the preview, while
		/// Point paints each cell passed over, taking at most one snapshot per press through
		/// m_pointsSaved.
		/// </summary>
		public override void MouseDragged(NSEvent theEvent)
		{
			base.MouseDragged(theEvent);

			if (SpritePositionFromEvent(theEvent, out m_ex, out m_ey))
			{
				switch (Mode)
				{
				// Nothing to do here, because the fill already happened on press.
				case DrawingMode.FloodFill:
					break;
				case DrawingMode.Point:
					if (m_sprite[m_ex, m_ey] != Colour)
					{
						if (!m_pointsSaved)	SaveUndo("draw points");
						m_pointsSaved = true;
						m_sprite[m_ex, m_ey] = Colour;
						NeedsDisplay = true;
					}
					break;
				default:
					NeedsDisplay = true;
					break;
				}
			}
		}
        
		/// <summary>
		/// Commits the shape from the start cell to the release cell by snapshotting and then
		/// calling its routine with a null context.
		/// </summary>
		public override void MouseUp(NSEvent theEvent)
		{
			base.MouseUp(theEvent);

			// A shape is committed only if pressed and released over the sprite.
			if (SpritePositionFromEvent(theEvent, out m_ex, out m_ey) && m_sx != UInt32.MaxValue)
			{
				switch (Mode)
				{
				case DrawingMode.Line:
					SaveUndo("line");
					DrawSpriteLine(null);
					break;
				case DrawingMode.Rect:
					SaveUndo("rectangle");
					DrawSpriteRect(null, false);
					break;
				case DrawingMode.FilledRect:
					SaveUndo("filled rectangle");
					DrawSpriteRect(null, true);
					break;
				case DrawingMode.Circle:
					SaveUndo("circle");
					DrawSpriteEllipse(null, true, false);
					break;
				case DrawingMode.FilledCircle:
					SaveUndo("filled circle");
					DrawSpriteEllipse(null, true, true);
					break;
				case DrawingMode.Ellipse:
					SaveUndo("ellipse");
					DrawSpriteEllipse(null, false, false);
					break;
				case DrawingMode.FilledEllipse:
					SaveUndo("filled ellipse");
					DrawSpriteEllipse(null, false, true);
					break;
				}
			}

			// The gesture ends on every release, even when nothing was committed, so the next
			// press starts fresh and the redraw removes the preview.
			m_sx = m_sy = m_ex = m_ey = UInt32.MaxValue;
			m_pointsSaved = false;
			NeedsDisplay = true;
		}

		/// <summary>
		/// Works from a copy, because mirroring in place would read cells it has already
		/// overwritten; with width 8, column 0 goes to column 7.
		/// </summary>
		private void OnMenuFlipHorizontal(object sender, EventArgs e)
		{
			SaveUndo("flip horizontal");
			Sprite original = new Sprite(m_sprite);
			for (uint y = 0; y < m_sprite.Height; y++)
            {
				for (uint x = 0; x < m_sprite.Width; x++)
				{
					m_sprite[m_sprite.Width - x - 1, y] = original[x, y];
				}
			}

			NeedsDisplay = true;
		}

		/// <summary>
		/// Each row y takes row Height - 1 - y of the copy.
		/// </summary>
		private void OnMenuFlipVertical(object sender, EventArgs e)
		{
			SaveUndo("flip vertical");
			Sprite original = new Sprite(m_sprite);
			for (uint y = 0; y < m_sprite.Height; y++)
            {
				for (uint x = 0; x < m_sprite.Width; x++)
				{
					m_sprite[x, y] = original[x, m_sprite.Height - y - 1];
                }
            }

			NeedsDisplay = true;
		}
        
		/// <summary>
		/// Each row takes the row below it, and the modulo wraps the top row round; with height 8,
		/// row 7 takes row 0.
		/// </summary>
		private void OnMenuScrollUp(object sender, EventArgs e)
		{
			SaveUndo("scroll up");
			Sprite original = new Sprite(m_sprite);
			for (uint y = 0; y < m_sprite.Height; y++)
            {
				for (uint x = 0; x < m_sprite.Width; x++)
				{
					m_sprite[x, y] = original[x, (y + 1) % m_sprite.Height];
                }
            }
			NeedsDisplay = true;
		}

		/// <summary>
		/// Each row moves down one, and the last row wraps round to row 0.
		/// </summary>
		private void OnMenuScrollDown(object sender, EventArgs e)
		{
			SaveUndo("scroll down");
			Sprite original = new Sprite(m_sprite);
			for (uint y = 0; y < m_sprite.Height; y++)
            {
				for (uint x = 0; x < m_sprite.Width; x++)
				{
					m_sprite[x, (y + 1) % m_sprite.Height] = original[x, y];
                }
            }
			NeedsDisplay = true;
		}

		/// <summary>
		/// Each column takes the column to its right, and column 0 wraps round to the last column.
		/// </summary>
		private void OnMenuScrollLeft(object sender, EventArgs e)
		{
			SaveUndo("scroll left");
			Sprite original = new Sprite(m_sprite);
			for (uint y = 0; y < m_sprite.Height; y++)
            {
				for (uint x = 0; x < m_sprite.Width; x++)
				{
					m_sprite[x, y] = original[(x + 1) % m_sprite.Width, y];
                }
            }

			NeedsDisplay = true;
		}
        
		/// <summary>
		/// Each column moves right one, and the last column wraps round to column 0.
		/// </summary>
		private void OnMenuScrollRight(object sender, EventArgs e)
		{
			SaveUndo("scroll right");
			Sprite original = new Sprite(m_sprite);
			for (uint y = 0; y < m_sprite.Height; y++)
            {
				for (uint x = 0; x < m_sprite.Width; x++)
				{
					m_sprite[(x + 1) % m_sprite.Width, y] = original[x, y];
                }
            }
			NeedsDisplay = true;
		}

		/// <summary>
		/// Every cell of index 0 whose up-left neighbour is not 0 gets Colour, treating 0 as
		/// background. Reading the copy keeps new shadow cells from casting further shadows, and
		/// both loops start at 1 because row and column 0 have no up-left neighbour.
		/// </summary>
		private void OnMenuDropShadow(object sender, EventArgs e)
		{
            SaveUndo("drop shadow");
            Sprite original = new Sprite(m_sprite);
			for (uint y = 1; y < m_sprite.Height; y++)
			{
				for (uint x = 1; x < m_sprite.Width; x++)
				{
					if (original[x, y] == 0 && original[x - 1, y - 1] != 0)
					{
						m_sprite[x, y] = Colour;
					}
				}
			}

			NeedsDisplay = true;
		}
        
		/// <summary>
		/// Every cell of index 0 among the eight neighbours of a non-zero cell in the copy gets
		/// Colour, giving a one-cell outline.
		/// </summary>
		private void OnMenuEdge(object sender, EventArgs e)
		{
			SaveUndo("edge");
			Sprite original = new Sprite(m_sprite);
			for (uint y = 0; y < m_sprite.Height; y++)
            {
				for (uint x = 0; x < m_sprite.Width; x++)
				{
					if (original[x, y] != 0)
					{
						for (int sx = -1; sx < 2; sx++)
						{
							// A uint plus an int is computed as a long, so x + sx can be -1 here
							// and the > -1 test rejects it.
							if (x + sx > -1 && x + sx < m_sprite.Width)
							{
								for (int sy = -1; sy < 2; sy++)
								{
									if (y + sy > -1 && y + sy < m_sprite.Height)
									{
										if (original[(uint)(x + sx), (uint)(y + sy)] == 0)
										{
											m_sprite[(uint)(x + sx), (uint)(y + sy)] = Colour;
                                        }
                                    }
								}
							}
						}
					}
				}
			}
			NeedsDisplay = true;
		}
	}
}
