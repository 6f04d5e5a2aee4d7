/*
 * Draws a smaller set of figures onto a Graphics supplied by the caller, with the same write-only
 * state and call order as Cl_DRAW_FIGURE: a rounded rectangle with a centred caption, single,
 * double and thick circles, and a rectangle split by vertical lines, the last four with a caption
 * in a box below. The caller sets the Graphics, text, position and size, plus the radius for the
 * rounded rectangle, and then calls one Draw method. Only DrawRoundRect strokes with the supplied
 * Pen; the others create their own black pens. DrawRoundRect and the three circle methods repeat
 * the drawing of their namesakes in Cl_DRAW_FIGURE, while DrawQueue draws a figure found only
 * here.
 */
#region

using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

#endregion

namespace GaldaZa
{
    /// <summary>
    /// Each Draw call reads the fields as last set, so the properties must be set for every figure
    /// before its call.
    /// </summary>
    public class Cl_DRAW_FIGURE_MODEL
    {
        /// <summary>
        /// Must be set before any Draw call, since every method dereferences it.
        /// </summary>
        private Graphics g;
        /// <summary>
        /// Read only by DrawRoundRect.
        /// </summary>
        private Pen p;

        private int xF;
        private int yF;
        private int widthF;
        private int heightF;
        /// <summary>
        /// Read only by DrawRoundRect, as the corner arc radius.
        /// </summary>
        private int radiusF;


        private string TEXT;

        public Graphics propGRAFICS
        {
            set { g = value; }
        }

        public Pen propPEN
        {
            set { p = value; }
        }

        public string propTEXT
        {
            set { TEXT = value; }
        }

        public int prop_xF
        {
            set { xF = value; }
        }

        public int prop_yF
        {
            set { yF = value; }
        }

        public int prop_widthF
        {
            set { widthF = value; }
        }

        public int prop_heightF
        {
            set { heightF = value; }
        }

        public int prop_radiusF
        {
            set { radiusF = value; }
        }

        /// <summary>
        /// Four edges and four corner arcs of radius radiusF joined into one closed path, stroked
        /// with the supplied pen, with TEXT centred in a box offset and enlarged by 2 pixels.
        /// </summary>
        public void DrawRoundRect()
        {
            var gp = new GraphicsPath();
            gp.AddLine(xF + radiusF, yF, (xF + widthF) - (radiusF*2), yF);
            gp.AddArc((xF + widthF) - (radiusF*2), yF, radiusF*2, radiusF*2, 270, 90);
            gp.AddLine(xF + widthF, yF + radiusF, xF + widthF, (yF + heightF) - (radiusF*2));
            gp.AddArc((xF + widthF) - (radiusF*2), (yF + heightF) - (radiusF*2), radiusF*2, radiusF*2, 0, 90);
            gp.AddLine((xF + widthF) - (radiusF*2), yF + heightF, xF + radiusF, yF + heightF);
            gp.AddArc(xF, (yF + heightF) - (radiusF*2), radiusF*2, radiusF*2, 90, 90);
            gp.AddLine(xF, (yF + heightF) - (radiusF*2), xF, yF + radiusF);
            gp.AddArc(xF, yF, radiusF*2, radiusF*2, 180, 90);
            gp.CloseFigure();

            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.DrawPath(p, gp);

            var rect = new Rectangle(xF + 2, yF + 2, widthF + 2, heightF + 2);
            g.TextRenderingHint = TextRenderingHint.AntiAlias;
            var strFormat = new StringFormat();
            strFormat.Alignment = StringAlignment.Center;
            strFormat.LineAlignment = StringAlignment.Center;
            g.DrawString(TEXT, new Font("Calibri", 10), Brushes.Black, rect, strFormat);
            strFormat.Dispose();

            gp.Dispose();
        }

        /// <summary>
        /// 1-pixel ellipse with a caption box 30 pixels left of and 8 below the figure, 110 wide,
        /// whose height is the text height times measured width over 105, plus 8.
        /// </summary>
        public void DrawEvent4()
        {
            var p0 = new Pen(Color.Black, 1);

            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.DrawEllipse(p0, xF, yF, widthF, heightF);

            g.TextRenderingHint = TextRenderingHint.AntiAlias;
            var strFormat = new StringFormat();
            strFormat.Alignment = StringAlignment.Center;
            strFormat.LineAlignment = StringAlignment.Center;

            var drawFont = new Font("Calibri", 10, FontStyle.Regular);
            SizeF textSize;
            textSize = g.MeasureString(TEXT, drawFont);
            float textHeight = textSize.Height;
            float textWidth = textSize.Width;

            float pole = 105;
            float vis = textWidth/pole;
            float height = textHeight*vis;

            var rect2 = new Rectangle(xF - 30, yF + heightF + 8, (int) pole + 5, ((int) height) + 8);

            g.DrawString(TEXT, new Font("Calibri", 10), Brushes.Black, rect2, strFormat);
            strFormat.Dispose();
        }

        /// <summary>
        /// Outer ellipse, an inner one inset 6 pixels, and a 40-degree wedge from the top of the
        /// inner one; the caption box height adds 5 instead of 8.
        /// </summary>
        public void DrawEvent5()
        {
            var p0 = new Pen(Color.Black, 1);

            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.DrawEllipse(p0, xF, yF, widthF, heightF);
            g.DrawEllipse(p0, xF + 6, yF + 6, widthF - 12, heightF - 12);

            var p1 = new Pen(Color.Black, 1);
            var rect1 = new Rectangle(xF + 6, yF + 6, widthF - 12, heightF - 12);
            float startAngle = -90;
            float sweepAngle = 40;
            g.DrawPie(p1, rect1, startAngle, sweepAngle);

            g.TextRenderingHint = TextRenderingHint.AntiAlias;
            var strFormat = new StringFormat();
            strFormat.Alignment = StringAlignment.Center;
            strFormat.LineAlignment = StringAlignment.Center;

            var drawFont = new Font("Calibri", 10, FontStyle.Regular);
            SizeF textSize;
            textSize = g.MeasureString(TEXT, drawFont);
            float textHeight = textSize.Height;
            float textWidth = textSize.Width;

            float pole = 105;
            float vis = textWidth/pole;
            float height = textHeight*vis;

            var rect2 = new Rectangle(xF - 30, yF + heightF + 8, (int) pole + 5, ((int) height) + 5);

            g.DrawString(TEXT, new Font("Calibri", 10), Brushes.Black, rect2, strFormat);
            strFormat.Dispose();
        }
        //--------Queue---------

        public void DrawQueue()
        {
            // Outlines the bounding box with a new 1-pixel black pen; SmoothingMode is not set
            // here, so these lines use whatever mode the Graphics already has.
            var pn = new Pen(Color.Black, 1);
            var rect = new Rectangle(xF, yF, widthF, heightF);
            g.DrawRectangle(pn, rect);
            int levelX = xF;
            // Integer division splits the width into five cells and the loop draws a divider at
            // the right end of each. Example w=100: lenX 20, dividers at xF+20, 40, 60, 80 and
            // 100, the last on the right edge; w=103 also gives lenX 20, so the last divider falls
            // 3 pixels inside the edge.
            int lenX = widthF/5;
            for (int i = 1; i <= 5; i++)
            {
                levelX += lenX;
                var ptn = new Point(levelX, yF);
                var ptn1 = new Point(levelX, yF + heightF);
                g.DrawLine(pn, ptn, ptn1);
            }


            g.TextRenderingHint = TextRenderingHint.AntiAlias;
            var strFormat = new StringFormat();
            strFormat.Alignment = StringAlignment.Center;
            strFormat.LineAlignment = StringAlignment.Center;

            var drawFont = new Font("Calibri", 10, FontStyle.Regular);
            SizeF textSize;
            textSize = g.MeasureString(TEXT, drawFont);
            float textHeight = textSize.Height;
            float textWidth = textSize.Width;

            float pole = 105;
            float vis = textWidth/pole;
            // Caption box sized as in DrawEvent5: the single line height scaled by measured width
            // over 105, plus 5.
            float height = textHeight*vis;

            var rect2 = new Rectangle(xF - 30, yF + heightF + 8, (int) pole + 5, ((int) height) + 5);

            g.DrawString(TEXT, new Font("Calibri", 10), Brushes.Black, rect2, strFormat);
            strFormat.Dispose();
        }

        /// <summary>
        /// Thick 4-pixel ellipse; its caption box adds one full line height before the extra 5, so
        /// a 210-by-15 text gets a 50-pixel-high box.
        /// </summary>
        public void DrawEvent6()
        {
            var p0 = new Pen(Color.Black, 4);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.DrawEllipse(p0, xF, yF, widthF, heightF);
            g.TextRenderingHint = TextRenderingHint.AntiAlias;
            var strFormat = new StringFormat();
            strFormat.Alignment = StringAlignment.Center;
            strFormat.LineAlignment = StringAlignment.Center;

            var drawFont = new Font("Calibri", 10, FontStyle.Regular);
            SizeF textSize;
            textSize = g.MeasureString(TEXT, drawFont);
            float textHeight = textSize.Height;
            float textWidth = textSize.Width;

            float pole = 105;
            float vis = textWidth/pole;
            float height = textHeight*vis + textHeight;

            var rect2 = new Rectangle(xF - 30, yF + heightF + 8, (int) pole + 5, (int) (height) + 5);

            g.DrawString(TEXT, new Font("Calibri", 10), Brushes.Black, rect2, strFormat);
            strFormat.Dispose();
        }
    }
}
