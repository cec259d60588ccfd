/*
 * Builds a tree of display nodes from a flat list of GH_Path values and lays it out in polar form,
 * so that the hierarchy can be drawn as a radial diagram. A caller first calls GrowTree on a root
 * node. SolveLeafAngles then spreads the leaves over an angle range and reports path depths to the
 * display args. Distribute_Phylogenetic, given the inverse of the largest path length, sets the
 * inner angles and the radial spans. After layout, the RenderWires, RenderNodes and RenderTags
 * methods draw onto a Graphics surface through the args' polar-to-screen helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Rhino.Geometry;

using GH_IO.Serialization;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;

namespace Heteroptera
{
	/// <summary>
	/// One node of the display tree. Angle is in radians, since it goes through RadToDeg before
	/// drawing arcs, and Offset and Length are the radial start and extent.
	/// </summary>
	public class GraphicBranch
	{
		protected GH_Path m_path;
		protected IList m_data;

		protected float m_offset;
		protected float m_length;
		protected float m_angle;
		protected Boolean m_selected;

		protected GraphicBranch m_parent;
		/// <summary>
		/// A leaf ends up with null here after GrowTree, while the constructor gives an empty list;
		/// IsLeaf treats both as a leaf.
		/// </summary>
		protected List<GraphicBranch> m_twigs;

		/// <summary>
		/// All instances share this brush; RenderDot sets its colour before every fill, so its
		/// colour at any other time means nothing.
		/// </summary>
		static SolidBrush s_solid_brush = new SolidBrush(Color.White);

		public static float DomainAngleFactor = 0.1f;
		public static float TwigLengthFactor = 0.7f;
		public static float TwigLengthMin = 10f;
		#region properties
		public GraphicBranch()
		{
			m_twigs = new List<GraphicBranch>();
		}

		public GH_Path Path
		{
			get { return m_path; }
			set { m_path = value; }
		}
		public IList Data
		{
			get { return m_data; }
			set { m_data = value; }
		}

		public Boolean IsEmpty
		{
			get { return m_data == null || m_data.Count == 0; }
		}
		public int DataCount
		{
			get { return m_data == null ? 0 : m_data.Count; }
		}

		public float Offset
		{
			get { return m_offset; }
			set { m_offset = value; }
		}
		public float Length
		{
			get { return m_length; }
			set { m_length = value; }
		}
		public float Angle
		{
			get { return m_angle; }
			set { m_angle = value; }
		}
		public Boolean Selected
		{
			get { return m_selected; }
			set { m_selected = value; }
		}
		public void SelectAll(Boolean bSelect)
		{
			this.m_selected = bSelect;

			if (m_twigs != null)
				for (int i = 0; i <= m_twigs.Count - 1; i++)
					m_twigs[i].SelectAll(bSelect);
		}
		/// <summary>
		/// When m_path.IsAncestor(b_path) holds, the whole subtree is selected without testing any
		/// deeper node; otherwise this node is cleared and each twig runs the same test.
		/// </summary>
		public void SelectAll(GH_Path b_path)
		{
			int k = 0;
			if (m_path.IsAncestor(b_path, ref k))
				SelectAll(true);
			else
			{
				this.Selected = false;
				if (m_twigs != null)
					for (int i = 0; i <= m_twigs.Count - 1; i++)
						m_twigs[i].SelectAll(b_path);
			}
		}

		public GraphicBranch Parent
		{
			get { return m_parent; }
			set { m_parent = value; }
		}
		public List<GraphicBranch> Twigs
		{
			get { return m_twigs; }
			set { m_twigs = value; }
		}

		public Boolean IsRoot
		{
			get { return (this.m_parent == null); }
		}
		public Boolean IsTrunk
		{
			get { return (this.m_path.Length == 1); }
		}
		public Boolean IsLeaf
		{
			get { return (m_twigs == null || m_twigs.Count == 0); }
		}

		/// <summary>
		/// Only leaves are measured, because a leaf's path is deeper than those of its ancestors;
		/// for example, leaves {0;1} and {0;1;2} give 3.
		/// </summary>
		public int LongestPathLength
		{
			get
			{
				int L = 0;
				FindLongestPath(ref L);
				return L;
			}
		}
		void FindLongestPath(ref int L)
		{
			if (IsLeaf)
				L = Math.Max(L, this.m_path.Length);
			else
				for (int i = 0; i <= m_twigs.Count - 1; i++)
					m_twigs[i].FindLongestPath(ref L);
		}
		#endregion

		#region Building
		/// <summary>
		/// The caller's list is consumed, because claimed entries are set to null, so pass a copy
		/// if it is needed afterwards. paths[0] always becomes the root, whatever order the list is
		/// in.
		/// </summary>
		public void GrowTree(List<GH_Path> paths)
		{
			this.m_parent = null;
			this.m_path = null;
			this.m_data = null;

			if (paths == null || paths.Count == 0)
				return;

			GrowTree(paths, 0);
		}
		private void GrowTree(List<GH_Path> paths, int index)
		{
			m_path = paths[index];
			// Nulling the claimed entry stops any later scan from attaching the same path a second
			// time.
			paths[index] = null;

			m_twigs = new List<GraphicBranch>();

			// Every node scans the whole list, so building the tree costs about n squared path
			// tests.
			for (int i = 0; i <= paths.Count - 1; i++)
			{
				GH_Path p = paths[i];
				int z = 0;

				if ((object)p == null)
					continue;

				// Only paths one generation apart from this node (z == 1) become direct twigs;
				// deeper relatives are picked up later by those twigs.
				if (p.IsAncestor(m_path, ref z))
				{
					if (z == 1)
					{
						GraphicBranch twig = new GraphicBranch();
						twig.Parent = this;
						// The twig recurses straight away, so it claims its own descendants before
						// this loop moves on.
						twig.GrowTree(paths, i);
						m_twigs.Add(twig);
					}
				}
			}

			if (m_twigs.Count == 0)
				m_twigs = null;
		}

		/// <summary>
		/// Assigns angles to leaves only, in depth-first order, and passes each leaf's path length
		/// to args. Inner nodes get their angles later in Distribute_Phylogenetic.
		/// </summary>
		public void SolveLeafAngles(float angle, float spread, float angle_per_item, GH_GraphicTreeDisplayArgs args)
		{
			args.maxPathLength = 0;
			List<GraphicBranch> LL = new List<GraphicBranch>(100);
			AppendLeafs(LL);

			if (LL.Count == 0)
				return;
			else if (LL.Count == 1)
			{
				LL[0].Angle = angle;
				args.maxPathLength = LL[0].m_path.Length;
			}
			else
			{
				// Caps the half-range at count times angle_per_item, so small trees don't fan out
				// too wide. For example, 3 leaves, angle 0, spread 1 and angle_per_item 0.2 give
				// spread 0.6, and the leaves land at -0.6, 0 and 0.6.
				spread = Math.Min(spread, LL.Count * angle_per_item);

				float A = angle - spread;
				float B = angle + spread;

				for (int i = 0; i <= LL.Count - 1; i++)
				{
					// The fraction runs from 0 to 1, so the first and last leaves sit exactly on A
					// and B.
					float a = Convert.ToSingle(i / (double)(LL.Count - 1));
					float x = A + a * (B - A);

					LL[i].Angle = x;
					args.AdjustMaxPathLength(LL[i].m_path.Length);
				}
			}
		}
		private void AppendLeafs(List<GraphicBranch> LL)
		{
			if (IsLeaf)
				LL.Add(this);
			else
				for (int i = 0; i <= m_twigs.Count - 1; i++)
					m_twigs[i].AppendLeafs(LL);
		}
		#endregion

		#region distribution
		/// <summary>
		/// Post-order traversal: twigs are processed first, so their angles exist before this node
		/// averages them. The root is pinned at zero angle, offset and length.
		/// </summary>
		public void Distribute_Phylogenetic(double max_path_length_inverse)
		{
			if (IsLeaf)
				Distribute_PhylogeneticOffset(max_path_length_inverse);
			else
			{
				foreach (GraphicBranch twig in m_twigs)
					twig.Distribute_Phylogenetic(max_path_length_inverse);

				if (IsRoot)
				{
					this.m_angle = 0f;
					this.m_offset = 0f;
					this.m_length = 0f;
				}
				else
				{
					float sum = 0;
					for (int i = 0; i <= m_twigs.Count - 1; i++)
						sum += m_twigs[i].Angle;
					// A plain mean of the twig angles, which keeps a parent centred over its
					// children because leaf angles rise in depth-first order.
					this.Angle = sum / m_twigs.Count;

					Distribute_PhylogeneticOffset(max_path_length_inverse);
				}
			}
		}
		void Distribute_PhylogeneticOffset(double max_path_length_inverse)
		{
			int d = this.m_path.Length;

			if (d == 0)
			{
				this.m_offset = 0f;
				this.m_length = 0f;
			}
			else
			{
				// Each node spans one depth unit. For example, with an inverse of 0.25 and depth
				// 3, the offset is 0.5, the length is 0.25 and the branch ends at 0.75.
				this.m_offset = Convert.ToSingle((d - 1) * max_path_length_inverse);
				this.m_length = Convert.ToSingle((d) * max_path_length_inverse) - this.m_offset;
			}
		}
		#endregion

		#region rendering
		//rendering
		public void RenderWires_Schematic(Graphics G, GH_GraphicTreeDisplayArgs e)
		{
			//1. recursion
			if (m_twigs != null)
				for (int i = 0; i <= m_twigs.Count - 1; i++)
					m_twigs[i].RenderWires_Schematic(G, e);

			// The root and branches of near-zero length draw nothing, although their twigs have
			// already been drawn.
			if (this.IsRoot || this.Length < 0.001)
				return;

			//2. branch
			PointF X1 = e.RadialCrd(Angle, Offset);
			PointF X2 = e.RadialCrd(Angle, Offset + Length);

			Pen Pen_Edge = new Pen(Color.Black, e.vp.LimitUnit(1.6f, 1f, 4f));
			Pen_Edge.StartCap = LineCap.Round;
			Pen_Edge.EndCap = LineCap.Round;

			// Draws an arc at this branch's outer end from the first twig's angle to the last. The
			// first and last twigs hold the extreme angles because leaf angles increase in
			// traversal order. Spans of half a degree or less are skipped.
			if (m_twigs != null && m_twigs.Count > 1)
			{
				float a = GH_GraphicTreeDisplayArgs.RadToDeg(m_twigs[0].Angle);
				float b = GH_GraphicTreeDisplayArgs.RadToDeg(m_twigs[m_twigs.Count - 1].Angle);
				if (Math.Abs(a - b) > 0.5)
				{
					a = GH_GraphicTreeDisplayArgs.RemapDegrees(a);
					b = GH_GraphicTreeDisplayArgs.RemapDegrees(b);

					G.DrawArc(Pen_Edge, e.RadialBox(Offset + Length), a, b - a);
				}
			}

			G.DrawLine(Pen_Edge, X1, X2);

			Pen_Edge.Dispose();
		}
		/// <summary>
		/// A leaf draws a straight radial segment. An inner node draws one Bezier curve to each
		/// twig, running from its own start radius to that twig's start radius.
		/// </summary>
		public void RenderWires_Organic(Graphics G, GH_GraphicTreeDisplayArgs e)
		{
			//1. recursion
			if (m_twigs != null)
				for (int i = 0; i <= m_twigs.Count - 1; i++)
					m_twigs[i].RenderWires_Organic(G, e);

			if (this.IsRoot || this.Length < 0.001)
				return;

			//2. branch
			Pen Pen_Edge = new Pen(FG_Colour(), e.vp.LimitUnit(1.6f, 1f, 4f));
			Pen_Edge.LineJoin = LineJoin.Round;
			Pen_Edge.StartCap = LineCap.Round;
			Pen_Edge.EndCap = LineCap.Round;

			if (IsLeaf)
			{
				PointF X1 = e.RadialCrd(Angle, Offset);
				PointF X2 = e.RadialCrd(Angle, Offset + Length);

				G.DrawLine(Pen_Edge, X1, X2);
			}
			else
				for (int i = 0; i <= m_twigs.Count - 1; i++)
				{
					PointF X1;
					PointF X2;
					PointF X3;
					PointF X4;
					SolveBezier(m_twigs[i], e, out X1, out X2, out X3, out X4);

					G.DrawBezier(Pen_Edge, X1, X2, X3, X4);
				}

			Pen_Edge.Dispose();
		}
		//nodes
		public void RenderNodes(Graphics G, GH_GraphicTreeDisplayArgs e)
		{
			// Used as a set of radii that have already been drawn, so each concentric rail circle
			// is drawn once per render pass.
			SortedDictionary<double, Boolean> D = new SortedDictionary<double, Boolean>();
			RenderNodes(G, e, D);
		}
		void RenderNodes(Graphics G, GH_GraphicTreeDisplayArgs e, SortedDictionary<double, Boolean> R)
		{
			//1. recursion
			if (m_twigs != null)
				for (int i = 0; i <= m_twigs.Count - 1; i++)
					m_twigs[i].RenderNodes(G, e, R);

			if (IsRoot)
				return;

			//2. rail circle
			RenderRailCircle(G, e, Math.Round((double)this.Offset, 3), R);

			//3. node
			float sc = e.vp.LimitUnit(2.5f, 1.5f, 10f);
			PointF X1 = e.RadialCrd(Angle, Offset);

			if (IsLeaf)
				RenderDot(G, X1, 0.5f * sc, FG_Colour());
			else
			{
				RenderDot(G, X1, 1.0f * sc, FG_Colour());
				RenderDot(G, X1, 0.6f * sc, BG_Colour());
			}
			if (IsLeaf)
			{
				RenderRailCircle(G, e, Math.Round((double)this.Offset + (double)this.Length, 3), R);

				PointF X2 = e.RadialCrd(Angle, Offset + Length);
				RenderDot(G, X2, 1.0f * sc, FG_Colour());
				RenderDot(G, X2, 0.6f * sc, BG_Colour());
			}
		}

		//tags
		public void RenderTags(Graphics G, GH_GraphicTreeDisplayArgs e)
		{
			if (m_twigs != null)
				for (int i = 0; i <= m_twigs.Count - 1; i++)
					m_twigs[i].RenderTags(G, e);

			if (IsRoot || this.Length < 0.001)
				return;

			Point location = new Point(100000, 100000);
			SizeF size = SizeF.Empty;

			PointF P0, P1, P2, P3;
			// Uses the parent's SolveBezier so that the tag sits on the same organic curve that
			// leads to this node. The curve is projected to screen space and the tag is placed at
			// parameter 0.8.
			this.m_parent.SolveBezier(this, e, out P0, out P1, out P2, out P3);

			P0 = e.vp.ProjectPoint(P0);
			P1 = e.vp.ProjectPoint(P1);
			P2 = e.vp.ProjectPoint(P2);
			P3 = e.vp.ProjectPoint(P3);

			Point B1 = GH_Convert.ToPoint(GH_BezierSolver.PointAt(ref P0, ref P1, ref P2, ref P3, 0.8f));
			string text = m_path.Format("{0}", "⁞");
			SizeF name_size = G.MeasureString(text, GH_FontServer.Standard);

			// Skips the tag when the curve's screen-space span is shorter than three text widths,
			// which keeps short branches free of clutter.
			if (GH_GraphicTreeDisplayArgs.Distance(P0, P3) < 3d * name_size.Width)
				return;

			RenderTextDot(G, B1, text, GH_FontServer.Standard, name_size, Color.White, Color.Black);
		}
		#endregion

		#region helper methods
		/// <summary>
		/// Rounding the key to three decimals lets radii that differ only by float noise share one
		/// circle.
		/// </summary>
		void RenderRailCircle(Graphics G, GH_GraphicTreeDisplayArgs e, double key, SortedDictionary<double, Boolean> D)
		{
			if (D.ContainsKey(key))
				return;
			D.Add(key, true);

			Pen Pen_RailCircle = new Pen(Color.FromArgb(50, 0, 0, 0), e.vp.ZoomInverse);
			Pen_RailCircle.StartCap = LineCap.RoundAnchor;
			Pen_RailCircle.EndCap = LineCap.RoundAnchor;

			if (key < 0.001)
				return;

			RectangleF box = e.RadialBox(Convert.ToSingle(key));
			int hack = 20;
			// Starting at 110 degrees and sweeping 320 leaves a 40 degree gap centred at 90
			// degrees, which in GDI+ screen coordinates points straight down.
			G.DrawArc(Pen_RailCircle, box, 90 + hack, 360 - 2 * hack);

			Pen_RailCircle.Dispose();
		}
		protected void RenderDot(Graphics G, PointF center, float radius, Color colour)
		{
			s_solid_brush.Color = colour;
			G.FillEllipse(s_solid_brush, center.X - radius, center.Y - radius, 2f * radius, 2f * radius);
		}
		/// <summary>
		/// Draws a pill-shaped label: a wider line in color_fg goes down first, then a line
		/// narrower by 2 in color_bg goes over it, leaving a one-unit outline, and the text is
		/// centred on pt.
		/// </summary>
		protected void RenderTextDot(Graphics G, Point pt, string text, Font font, SizeF size, Color color_bg, Color color_fg)
		{
			Pen pen1 = new Pen(color_bg, Convert.ToInt32(size.Height) - 3);
			Pen pen2 = new Pen(color_fg, Convert.ToInt32(size.Height) - 1);
			pen1.StartCap = LineCap.Triangle;
			pen1.EndCap = LineCap.Triangle;
			pen2.StartCap = LineCap.Triangle;
			pen2.EndCap = LineCap.Triangle;

			int delta = Convert.ToInt32(0.5f * size.Width) - 3;
			G.DrawLine(pen2, pt.X - delta, pt.Y - 0.5f, pt.X + delta, pt.Y - 0.5f);
			G.DrawLine(pen1, pt.X - delta, pt.Y - 0.5f, pt.X + delta, pt.Y - 0.5f);
			pen1.Dispose();
			pen2.Dispose();

			SolidBrush brush = new SolidBrush(color_fg);
			int xx = Convert.ToInt32(pt.X - 0.5 * size.Width);
			int yy = Convert.ToInt32(pt.Y - 0.5 * size.Height);
			G.DrawString(text, font, brush, xx, yy);
			brush.Dispose();
		}
		/// <summary>
		/// Control points sit 55% of the radial gap inward from each end, so the curve leaves this
		/// node and reaches the twig radially. For example, radii 0.25 and 0.5 give mids 0.3875 and
		/// 0.3625.
		/// </summary>
		protected void SolveBezier(GraphicBranch twig, GH_GraphicTreeDisplayArgs e, out PointF P0, out PointF P1, out PointF P2, out PointF P3)
		{
			float angle_1 = Angle; float angle_2 = twig.Angle;
			float radius_1 = Offset; float radius_2 = twig.Offset;

			float delta = 0.55f * (radius_2 - radius_1);
			float mid_1 = radius_1 + delta;
			float mid_2 = radius_2 - delta;

			P0 = e.RadialCrd(angle_1, radius_1);
			P1 = e.RadialCrd(angle_1, mid_1);

			P2 = e.RadialCrd(angle_2, mid_2);
			P3 = e.RadialCrd(angle_2, radius_2);
		}

		//helper
		protected void RenderBranchTag(Graphics G, PointF anchor, Font font, Color color_fg, Color color_bg)
		{
			string text = this.m_path.Format("{0}", ";");
			if (this.m_data != null)
			{
				if (m_data.Count == 1)
					text += Environment.NewLine + string.Format("{0} item", m_data.Count);
				else
					text += Environment.NewLine + string.Format("{0} items", this.m_data.Count);
			}

			SizeF sz = G.MeasureString(text, font);

			// Dividing by the transform's first element converts 2 device units into drawing
			// units, so the outline width stays about the same at any zoom.
			Pen pen_text = new Pen(color_fg, sz.Height + 2f / G.Transform.Elements[0]); //fg pen
			Pen pen_back = new Pen(color_bg, sz.Height); //bg pen

			pen_text.StartCap = LineCap.Round;
			pen_text.EndCap = LineCap.Round;

			pen_back.StartCap = LineCap.Round;
			pen_back.EndCap = LineCap.Round;

			G.DrawLine(pen_text, anchor.X - 0.4f * sz.Width, anchor.Y, anchor.X + 0.4f * sz.Width, anchor.Y);
			G.DrawLine(pen_back, anchor.X - 0.4f * sz.Width, anchor.Y, anchor.X + 0.4f * sz.Width, anchor.Y);
			pen_text.Dispose();
			pen_back.Dispose();

			G.TextRenderingHint = GH_TextRenderingConstants.GH_CrispText;
			G.DrawString(text, font, new SolidBrush(color_fg), anchor.X - 0.5f * sz.Width, anchor.Y - 0.5f * sz.Height);
		}
		/// <summary>
		/// The fill colour depends only on whether the node is a leaf; FG_Colour below follows the
		/// same rule for outlines and wires.
		/// </summary>
		protected Color BG_Colour()
		{
			Color Col_Leaf = Color.FromArgb(255, 155, 0);
			Color Col_Node = Color.FromArgb(155, 255, 50);
			return this.IsLeaf ? Col_Leaf : Col_Node;
		}
		protected Color FG_Colour()
		{
			Color Col_Leaf = Color.FromArgb(100, 0, 0);
			Color Col_Node = Color.FromArgb(0, 50, 0);
			return this.IsLeaf ? Col_Leaf : Col_Node;
		}
		#endregion
	}
}
