/*
 * Renders process diagrams and simulation statistics as image files, using System.Drawing and the
 * WinForms chart control without showing any window. DrawGrafProc reads a procedure's shape list
 * and connection list as delimited strings. It draws each shape through one shared Cl_DRAW_FIGURE
 * instance, then draws each connection as an arrow between anchor points worked out from the two
 * shapes' type codes and positions, and saves a PNG. The histogram methods get a series of numbers
 * from Cl_MODELING, sort them into ten equal-width ranges between the minimum and maximum, turn
 * the counts into rounded percentages and save a JPEG chart. The two DrawGraf methods instead plot
 * a sorted line chart, and every method that writes a file first deletes any existing file at that
 * path.
 */
using GaldaZa;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace GaldaZa
{
 /// <summary>
 /// Stateless static helpers: each method builds its own Bitmap or Chart, draws into it and writes
 /// it to disk, so calls share no fields and may run in any order. The only shared state within a
 /// call is the Graphics object passed to the arrow helpers, whose SmoothingMode some of them
 /// change for the rest of that drawing.
 /// </summary>
 public class Cl_DRAW_GRAF
    {
        /// <summary>
        /// Draws a fixed sample picture: a plain 200×200 square with a text caption and a rounded
        /// square below it. It writes the result to picture1.png inside selected_path, replacing
        /// any file already there. Nothing about the picture depends on program data; only the
        /// output folder changes.
        /// </summary>
        public static void InsertDraw(string selected_path)
        {
            // The canvas is 591 pixels wide and 886 high. The shapes below stay within x 20–220
            // and y 30–400, so the lower part of the bitmap is left blank.
            int height = 886;
            int widthBitmap = 591;
            Pen blackPen = new Pen(Color.Black, 2);
            string name_architecture_file;
            name_architecture_file = selected_path + "\\picture1.png";

            System.Drawing.Image bm = new System.Drawing.Bitmap(widthBitmap, height);

            // The Graphics is disposed at the end of this block, before the bitmap is saved, so
            // all drawing is finished by the time Save runs.
            using (Graphics graf = Graphics.FromImage(bm))
            {
                int x = 20;
                int y = 30;
                int Width = 200;
                int Height = 200;

                graf.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

                // Top-left corner (20,30) with width and height 200, so the square covers x 20–220
                // and y 30–230. The same Rectangle is reused as the text layout box on the next
                // call.
                Rectangle rect = new Rectangle(x, y, Width, Height);
                graf.DrawRectangle(blackPen, rect);

                // DrawString with a rectangle lays the text out inside it, starting at the
                // top-left and wrapping lines at the right edge at x = 220. It does not centre the
                // text.
                graf.DrawString("Начальник архива", new Font("Courier New", 12), new System.Drawing.SolidBrush(System.Drawing.Color.Black), rect);

                // Float geometry for the rounded square: top-left (20,250), 150×150, corner radius
                // 20, so it spans y 250–400, just below the plain square, which ends at y = 230.
                float x1 = 20;
                float y1 = 250;
                float Width1 = 150;
                float Height1 = 150;
                float radius1 = 20;

                //Пример для генерации скругленного прямоугольника используя Graphics

                Pen p = new Pen(Color.Black, 5);

                // Hands the rounded outline to the static DrawRoundRect below with a 5-pixel pen.
                // With these values the corner arcs have 40×40 bounding boxes, for example the
                // top-right arc box starts at (130,250) and the bottom-right at (130,360).
                DrawRoundRect(graf, p, x1, y1, Width1, Height1, radius1);

            }

            // Deletes any existing file first, so the Save call below always creates a new file
            // under that name.
            if (File.Exists(name_architecture_file))
            {
                File.Delete(name_architecture_file);
            }

            // Image.Save with only a path is used, so no format is passed here; the name ends in
            // .png. The pen is disposed after saving.
            bm.Save(name_architecture_file);
            blackPen.Dispose();

        }

        /// <summary>
        /// Outlines a rounded rectangle by building one closed GraphicsPath clockwise from the
        /// top-left, as four straight edges and four quarter-circle arcs. Each arc sits in a
        /// 2·radius square in one corner of the x,y,width,height box. The caller owns g and p; only
        /// the path is created and disposed here. Angles follow GDI+ rules: 0° points right and
        /// angles grow clockwise on screen.
        /// </summary>
        public static void DrawRoundRect(
      Graphics g, Pen p,
      float x, float y,
      float width, float height,
      float radius)
        {
            // Пример создания округленных прямоугольников GraphicsPath

            GraphicsPath gp = new GraphicsPath();

            // Top edge, starting one radius in from the left corner. Within one open figure, GDI+
            // joins each new segment to the end of the last one with a straight line, so small
            // gaps between a line end and the next arc start are bridged automatically.
            gp.AddLine(x + radius, y, x + width - (radius * 2), y); // Line
            // Top-right corner: the arc starts at 270° (the top of its circle) and sweeps 90°
            // clockwise to 0°, ending on the right edge. Example with x=20, width=150, radius=20:
            // the box is at x 130–170, so the arc reaches the right edge at x = 170.
            gp.AddArc(x + width - (radius * 2), y, radius * 2, radius * 2, 270, 90); // Corner
            // Right edge at x + width, running down toward the bottom-right arc.
            gp.AddLine(x + width, y + radius, x + width, y + height - (radius * 2)); // Line
            // Bottom-right corner: the box is in the bottom-right 2·radius square, and the arc
            // sweeps from 0° (right) to 90° (bottom). Example with y=250, height=150, radius=20:
            // the box top is 250 + 150 − 40 = 360, so the arc touches the bottom edge at y = 400.
            gp.AddArc(x + width - (radius * 2), y + height - (radius * 2),
                   radius * 2, radius * 2, 0, 90); // Corner
            // Bottom edge, drawn right to left to keep the path moving clockwise.
            gp.AddLine(x + width - (radius * 2), y + height, x + radius, y + height); // Line
            // Bottom-left corner: the arc sweeps from 90° (bottom) to 180° (left).
            gp.AddArc(x, y + height - (radius * 2), radius * 2, radius * 2, 90, 90); // Corner
            // Left edge, drawn upward toward the last corner.
            gp.AddLine(x, y + height - (radius * 2), x, y + radius); // Line
            // Top-left corner: the arc sweeps from 180° (left) to 270° (top), bringing the outline
            // back near the first line's start.
            gp.AddArc(x, y, radius * 2, radius * 2, 180, 90); // Corner
            // CloseFigure joins the last point to the first, so the stroke has no open end at the
            // top-left.
            gp.CloseFigure();
            g.DrawPath(p, gp);
            // Only the path is disposed here; the Graphics and Pen belong to the caller and stay
            // usable.
            gp.Dispose();
        }

        /// <summary>
        /// Draws one straight 1-pixel black arrow from pointStart to pointEnd, with the arrowhead
        /// at pointEnd. Unlike the DrawArrowN helpers it does not touch g.SmoothingMode, so it
        /// draws with whatever mode the Graphics currently has.
        /// </summary>
        public static void DrawArrow(Graphics g, Point pointStart, Point pointEnd)
        {
            Pen flechePen = new Pen(Color.Black, 1);
            flechePen.EndCap = LineCap.ArrowAnchor; //создает стрелку
            g.DrawLine(flechePen, pointStart, pointEnd);
        }

        /// <summary>
        /// Draws a two-segment arrow with one bend, S→M→F, as a single GraphicsPath so that the end
        /// cap puts one arrowhead at F only. DrawGrafProc calls it for connection kind 5 with M =
        /// (start x, end y), which makes a vertical leg followed by a horizontal leg.
        /// </summary>
        public static void DrawArrow5(Graphics g, int xS,int yS,int xM,int yM, int xF, int yF)
        { 
            GraphicsPath curvePack = new GraphicsPath();
            curvePack.AddLine(xS, yS, xM, yM);
            curvePack.AddLine(xM, yM, xF, yF);
            Pen flechePen = new Pen(Color.Black, 1);
            flechePen.EndCap = LineCap.ArrowAnchor;
            // Sets anti-aliasing on the caller's Graphics, not on a copy. It stays set for
            // everything drawn on that Graphics afterwards, including later straight arrows from
            // DrawArrow.
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.DrawPath(flechePen, curvePack);
        }

        /// <summary>
        /// Same two-segment body as DrawArrow5. DrawGrafProc uses it for connection kind 6: from
        /// the bottom-centre of the start shape down to the end shape's row, then across to its
        /// right-middle point.
        /// </summary>
        public static void DrawArrow6(Graphics g, int xS, int yS, int xM, int yM, int xF, int yF)
        {
            GraphicsPath curvePack = new GraphicsPath();
            curvePack.AddLine(xS, yS, xM, yM);
            curvePack.AddLine(xM, yM, xF, yF);
            Pen flechePen = new Pen(Color.Black, 1);
            flechePen.EndCap = LineCap.ArrowAnchor;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.DrawPath(flechePen, curvePack);
        }
        
        /// <summary>
        /// Same two-segment body as DrawArrow5. Used for connection kind 7: from the top-centre of
        /// the start shape up to the end shape's row, then across to its left-middle point.
        /// </summary>
        public static void DrawArrow7(Graphics g, int xS, int yS, int xM, int yM, int xF, int yF)
        {
            GraphicsPath curvePack = new GraphicsPath();
            curvePack.AddLine(xS, yS, xM, yM);
            curvePack.AddLine(xM, yM, xF, yF);
            Pen flechePen = new Pen(Color.Black, 1);
            flechePen.EndCap = LineCap.ArrowAnchor;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.DrawPath(flechePen, curvePack);
        }

        /// <summary>
        /// Same two-segment body as DrawArrow5. Used for connection kind 8: from the top-centre of
        /// the start shape up, then across to the end shape's right-middle point.
        /// </summary>
        public static void DrawArrow8(Graphics g, int xS, int yS, int xM, int yM, int xF, int yF)
        {
            GraphicsPath curvePack = new GraphicsPath();
            curvePack.AddLine(xS, yS, xM, yM);
            curvePack.AddLine(xM, yM, xF, yF);
            Pen flechePen = new Pen(Color.Black, 1);
            flechePen.EndCap = LineCap.ArrowAnchor;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.DrawPath(flechePen, curvePack);
        }

        /// <summary>
        /// Three-segment arrow S→M1→M2→F with two bends, drawn as one path so only F gets an
        /// arrowhead. DrawGrafProc uses it for connection kind 9, where M1 and M2 share a y halfway
        /// between the two shapes, giving a down–across–down route.
        /// </summary>
        public static void DrawArrow9(Graphics g, int xS, int yS, int xM1, int yM1, int xM2, int yM2, int xF, int yF)
        {
            GraphicsPath curvePack = new GraphicsPath();
            curvePack.AddLine(xS, yS, xM1, yM1);
            curvePack.AddLine(xM1, yM1, xM2, yM2);
            curvePack.AddLine(xM2, yM2, xF, yF);
            Pen flechePen = new Pen(Color.Black, 1);
            flechePen.EndCap = LineCap.ArrowAnchor;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.DrawPath(flechePen, curvePack);
        }
    
        /// <summary>
        /// Same three-segment body as DrawArrow9. Used for connection kind 10, the upward version:
        /// from the start shape's top up to a level halfway between the shapes, across, then up
        /// into the end shape's bottom.
        /// </summary>
        public static void DrawArrow10(Graphics g, int xS, int yS, int xM1, int yM1, int xM2, int yM2, int xF, int yF)
        {
            GraphicsPath curvePack = new GraphicsPath();
            curvePack.AddLine(xS, yS, xM1, yM1);
            curvePack.AddLine(xM1, yM1, xM2, yM2);
            curvePack.AddLine(xM2, yM2, xF, yF);
            Pen flechePen = new Pen(Color.Black, 1);
            flechePen.EndCap = LineCap.ArrowAnchor;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.DrawPath(flechePen, curvePack);
        }

        /// <summary>
        /// Same two-segment body as DrawArrow5. Used for connection kind 11, where the bend is at
        /// (end x, start y): horizontal out of the start shape's left side, then vertical into the
        /// end shape's top.
        /// </summary>
        public static void DrawArrow11(Graphics g, int xS, int yS, int xM, int yM, int xF, int yF)
        {
            GraphicsPath curvePack = new GraphicsPath();
            curvePack.AddLine(xS, yS, xM, yM);
            curvePack.AddLine(xM, yM, xF, yF);
            Pen flechePen = new Pen(Color.Black, 1);
            flechePen.EndCap = LineCap.ArrowAnchor;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.DrawPath(flechePen, curvePack);
        }

        /// <summary>
        /// Same two-segment body as DrawArrow5. Used for connection kind 12: horizontal out of the
        /// start shape's right side, then down into the end shape's top-centre.
        /// </summary>
        public static void DrawArrow12(Graphics g, int xS, int yS, int xM, int yM, int xF, int yF)
        {
            GraphicsPath curvePack = new GraphicsPath();
            curvePack.AddLine(xS, yS, xM, yM);
            curvePack.AddLine(xM, yM, xF, yF);
            Pen flechePen = new Pen(Color.Black, 1);
            flechePen.EndCap = LineCap.ArrowAnchor;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.DrawPath(flechePen, curvePack);
        }

        /// <summary>
        /// Same three-segment body as DrawArrow9. Used for connection kind 13 to join two
        /// bottom-centre points through a horizontal run 20 pixels below the start anchor, making a
        /// U-shaped route.
        /// </summary>
        public static void DrawArrow13(Graphics g, int xS, int yS, int xM1, int yM1, int xM2, int yM2, int xF, int yF)
        {
            GraphicsPath curvePack = new GraphicsPath();
            curvePack.AddLine(xS, yS, xM1, yM1);
            curvePack.AddLine(xM1, yM1, xM2, yM2);
            curvePack.AddLine(xM2, yM2, xF, yF);
            Pen flechePen = new Pen(Color.Black, 1);
            flechePen.EndCap = LineCap.ArrowAnchor;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.DrawPath(flechePen, curvePack);
        }

        /// <summary>
        /// Same three-segment body as DrawArrow9, and called by connection kind 14 with the same
        /// bottom-to-bottom U-route as kind 13.
        /// </summary>
        public static void DrawArrow14(Graphics g, int xS, int yS, int xM1, int yM1, int xM2, int yM2, int xF, int yF)
        {
            GraphicsPath curvePack = new GraphicsPath();
            curvePack.AddLine(xS, yS, xM1, yM1);
            curvePack.AddLine(xM1, yM1, xM2, yM2);
            curvePack.AddLine(xM2, yM2, xF, yF);
            Pen flechePen = new Pen(Color.Black, 1);
            flechePen.EndCap = LineCap.ArrowAnchor;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.DrawPath(flechePen, curvePack);
        }

        /// <summary>
        /// Same two-segment body as DrawArrow5. Used for connection kind 15: horizontal out of the
        /// start shape's left side, then vertical to the end shape's bottom-centre.
        /// </summary>
        public static void DrawArrow15(Graphics g, int xS, int yS, int xM, int yM, int xF, int yF)
        {
            GraphicsPath curvePack = new GraphicsPath();
            curvePack.AddLine(xS, yS, xM, yM);
            curvePack.AddLine(xM, yM, xF, yF);
            Pen flechePen = new Pen(Color.Black, 1);
            flechePen.EndCap = LineCap.ArrowAnchor;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.DrawPath(flechePen, curvePack);
        }

        /// <summary>
        /// Same two-segment body as DrawArrow5. Used for connection kind 16: horizontal out of the
        /// start shape's right side, then vertical to the end shape's bottom-centre.
        /// </summary>
        public static void DrawArrow16(Graphics g, int xS, int yS, int xM, int yM, int xF, int yF)
        {
            GraphicsPath curvePack = new GraphicsPath();
            curvePack.AddLine(xS, yS, xM, yM);
            curvePack.AddLine(xM, yM, xF, yF);
            Pen flechePen = new Pen(Color.Black, 1);
            flechePen.EndCap = LineCap.ArrowAnchor;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.DrawPath(flechePen, curvePack);
        }
       
        /// <summary>
        /// Draws a procedure diagram into a 1000×1000 bitmap and returns the PNG path it wrote. Two
        /// passes run in a fixed order. The first parses shapes, draws them and stores each shape's
        /// id, type code and position. The second parses connections and looks up their end shapes
        /// in that list, so every shape must be parsed before any connection. Bad numbers throw
        /// FormatException, and a connection id that matches no shape, or several, throws
        /// InvalidOperationException.
        /// </summary>
        public static string DrawGrafProc(string connectionString, string sID_PROC, string sID_POST, string pDirRootSite)
        {
            // pDirRootSite is concatenated with no separator added, so it must already end with a
            // backslash for the result to be a subfolder.
            string pDirSite = pDirRootSite + @"App_Work_Folder\";

            // Example: sID_PROC "12" and sID_POST "3" give <root>App_Work_Folder\pic_12_3.png, so
            // each procedure/post pair has its own file and a repeat call overwrites it.
            string pngPath = pDirSite + "pic_" + sID_PROC + "_" + sID_POST + ".png";

            // Parsed as Int64 for the database lookups; a non-numeric id throws here, before
            // anything is drawn.
            Int64 ID_PROC = Convert.ToInt64(sID_PROC);

            // Each string holds '#'-separated records of ':'-separated fields. Shapes are
            // id:name:typeCode:left:top, and connections are id:kind:startId:endId, as the two
            // loops below read them.
            string strProcedure = ReadBD.GetDataProcedure(connectionString, ID_PROC);
            string strConnection = ReadBD.GetDataConnection(connectionString, ID_PROC);

            // Holds one entry per shape record, including type codes that draw nothing. The
            // connection pass searches it by id to get each end's type and top-left position.
            List<Cl_Opis_BO> lst_SID_BO = new List<Cl_Opis_BO>();

            Pen blackPen = new Pen(Color.Black, 2);

            // Fixed 1000×1000 canvas. Shape positions are used as pixel coordinates with no
            // scaling, so anything placed beyond 1000 is cut off.
            int heightF = 1000;
            int widthF = 1000;

            System.Drawing.Image bmF = new System.Drawing.Bitmap(widthF, heightF);

            using (Graphics graf1 = Graphics.FromImage(bmF))
            {
                // One Cl_DRAW_FIGURE is reused for every shape. Each branch overwrites the size,
                // text and position it needs before calling a draw method, and any property a
                // branch does not set keeps its value from an earlier record.
                Cl_DRAW_FIGURE draw = new Cl_DRAW_FIGURE();
                draw.propGRAFICS = graf1;
                draw.propPEN = blackPen;

                string str_Procedure = strProcedure;
                // A trailing '#' or an empty record gives a piece without five ':' fields, and
                // indexing massF[1] then throws IndexOutOfRangeException.
                string[] massProcedure = str_Procedure.Split('#');
                foreach (string row1 in massProcedure)
                {
                    // Trim removes whitespace such as line breaks around each record, so records
                    // may be written one per line.
                    string rowF = row1.Trim();

                    // Only the first five fields are read; any extra fields after top are ignored.
                    string[] massF = rowF.Split(':');
                    string ID_BO = massF[0];
                    string NAME_TYPE_BO = massF[1];
                    string KOD_TYPE_BO = massF[2];
                    string POS_LEFT = massF[3];
                    string POS_TOP = massF[4];

                    int intKOD_TYPE_BO = Convert.ToInt32(KOD_TYPE_BO);

                    // Stored before the type code is checked, so a shape with an unknown code can
                    // still be the end of a connection. Its anchor then stays at (0,0), because no
                    // anchor branch matches.
                    Cl_Opis_BO item_SID_BO = new Cl_Opis_BO();
                    item_SID_BO.propID_BO = Convert.ToInt32(ID_BO);
                    item_SID_BO.propKOD_TYPE_BO = Convert.ToInt32(KOD_TYPE_BO);
                    item_SID_BO.propPOS_LEFT = Convert.ToInt32(POS_LEFT);
                    item_SID_BO.propPOS_TOP = Convert.ToInt32(POS_TOP);
                    lst_SID_BO.Add(item_SID_BO);

                    // Type 1: rounded rectangle of 128×80 with corner radius 8, top-left at (left,
                    // top). These sizes match the offsets in the connection pass: 64 is half of
                    // 128 and 40 is half of 80.
                    if (intKOD_TYPE_BO == 1)
                    {
                        draw.prop_widthF = 128;
                        draw.prop_heightF = 80;
                        draw.prop_radiusF = 8;

                        draw.propTEXT = NAME_TYPE_BO;

                        draw.prop_xF = Convert.ToInt32(POS_LEFT);
                        draw.prop_yF = Convert.ToInt32(POS_TOP);

                        draw.DrawRoundRect();

                    }

                    // Type 2: a 128×80 shape drawn by DrawIfProcY at (left, top). The connection
                    // pass treats types 2 and 3 as the same 128×80 box.
                    if (intKOD_TYPE_BO == 2)
                    {
                        draw.prop_widthF = 128;
                        draw.prop_heightF = 80;

                        draw.propTEXT = NAME_TYPE_BO;

                        draw.prop_xF = Convert.ToInt32(POS_LEFT);
                        draw.prop_yF = Convert.ToInt32(POS_TOP);
                        
                        draw.DrawIfProcY();
                    }

                    // Type 3: same box and position as type 2, drawn by DrawIfProcN.
                    if (intKOD_TYPE_BO == 3)
                    {
                        draw.prop_widthF = 128;
                        draw.prop_heightF = 80;

                        draw.propTEXT = NAME_TYPE_BO;

                        draw.prop_xF = Convert.ToInt32(POS_LEFT);
                        draw.prop_yF = Convert.ToInt32(POS_TOP);
              
                        draw.DrawIfProcN();
                    }

                    // Types 4 to 7 share a 40×40 size and are drawn 30 pixels right of the stored
                    // left, which keeps a 40-pixel symbol centred in a 100-pixel slot (30 + 40 +
                    // 30). The connection pass adds the same 30 so arrows meet the symbol and not
                    // the stored left.
                    if (intKOD_TYPE_BO > 3 && intKOD_TYPE_BO < 8)
                    {
                        draw.prop_widthF = 40;
                        draw.prop_heightF = 40;

                        draw.propTEXT = NAME_TYPE_BO;

                        draw.prop_xF = Convert.ToInt32(POS_LEFT) + 30;
                        draw.prop_yF = Convert.ToInt32(POS_TOP);

                        if (intKOD_TYPE_BO == 4)
                        {
                            draw.DrawEvent4();
                        }

                        if (intKOD_TYPE_BO == 5)
                        {
                            draw.DrawEvent5();
                        }

                        if (intKOD_TYPE_BO == 6)
                        {
                            draw.DrawEvent6();
                        }

                        if (intKOD_TYPE_BO == 7)
                        {
                            draw.DrawEvent7();
                        }
                    }

                    // Type 8: a 26×26 shape drawn by DrawNone at (left, top). The connection
                    // offsets 13 and 26 are its half and full size.
                    if (intKOD_TYPE_BO == 8)
                    {
                        draw.prop_widthF = 26;
                        draw.prop_heightF = 26;

                        draw.propTEXT = NAME_TYPE_BO;

                        draw.prop_xF = Convert.ToInt32(POS_LEFT);
                        draw.prop_yF = Convert.ToInt32(POS_TOP);

                        draw.DrawNone();
                    }

                }
                
                // The figure drawer is released here because the connection pass draws only
                // through the static arrow helpers on graf1.
                draw = null;

                string str_Connection = strConnection;
                // Same record rules as the shape string: a trailing '#' or a short record throws
                // when a missing field is indexed.
                string[] massConnection = str_Connection.Split('#');
                foreach (string row2 in massConnection)
                {
                    string rowC = row2.Trim();
                    // Only the kind code and the two shape ids are used; the connection id is read
                    // but plays no part in the drawing.
                    string[] massC = rowC.Split(':');
                    string ID_CONNECTION = massC[0];
                    string KOD_CONNECTION = massC[1];
                    string ID_START_BO = massC[2];
                    string ID_FIN_BO = massC[3];

                    int intKOD_CONNECTION = Convert.ToInt32(KOD_CONNECTION);

                    //координаты точки соединения
                    int vX = 0;
                    // All anchor coordinates start at 0. If a shape's type code matches no branch,
                    // its anchor stays at the canvas origin and the arrow is drawn to or from
                    // (0,0). vX2..vY3 are bend points; kinds 1–4 never set them.
                    int vY = 0;
                    int vX1 = 0;
                    int vY1 = 0;
                    int vX2 = 0;
                    int vY2 = 0;
                    // The second bend point is used only by the four-point kinds 9, 10, 13 and 14.
                    int vX3 = 0;
                    int vY3 = 0;
            
                    int vID_START_BO = Convert.ToInt32(ID_START_BO);
                    // Single requires exactly one shape with this id: none or a duplicate id
                    // throws InvalidOperationException and stops the whole drawing.
                    Cl_Opis_BO elemSID_BO = lst_SID_BO.Where(el_SBO => el_SBO.propID_BO == vID_START_BO).Single();
                    int vKOD_TYPE_BO = elemSID_BO.propKOD_TYPE_BO;
                    int vPOS_LEFT = elemSID_BO.propPOS_LEFT;
                    int vPOS_TOP = elemSID_BO.propPOS_TOP;

                    int vID_FIN_BO = Convert.ToInt32(ID_FIN_BO);
                    // The end shape is looked up the same way. The start and end may be the same
                    // shape; that draws an arrow between two anchors of one box.
                    Cl_Opis_BO elemFBO = lst_SID_BO.Where(el_FBO => el_FBO.propID_BO == vID_FIN_BO).Single();
                    int vKOD_TYPE_BO1 = elemFBO.propKOD_TYPE_BO;
                    int vPOS_LEFT1 = elemFBO.propPOS_LEFT;
                    int vPOS_TOP1 = elemFBO.propPOS_TOP;

                    // Kind 1: straight arrow from the start shape's right-middle point to the end
                    // shape's left-middle point, usually for left-to-right flow on one row.
                    if (intKOD_CONNECTION == 1)
                    {
                        if (vKOD_TYPE_BO == 1)
                        {
                            // Right-middle of a 128×80 box: 64*2 = 128 across and 80/2 = 40 down.
                            // Example: left 100, top 50 gives (228, 90).
                            vX = vPOS_LEFT + 64 * 2;
                            vY = vPOS_TOP + 80 / 2;
                        }

                        if (vKOD_TYPE_BO == 2 || vKOD_TYPE_BO == 3)
                        {
                            vX = vPOS_LEFT + 128;
                            vY = vPOS_TOP + 40;
                        }

                        // For types 4–7 the symbol sits at left+30 and is 40 wide, so its right
                        // edge is left+70 and its middle is top+20.
                        if (vKOD_TYPE_BO > 3 && vKOD_TYPE_BO < 8)
                        {
                            vX = vPOS_LEFT + 30 + 40;
                            vY = vPOS_TOP + 40 / 2;
                        }

                        // Type 8 is 26×26: right edge left+26, middle top+13.
                        if (vKOD_TYPE_BO == 8)
                        {
                            vX = vPOS_LEFT + 13 * 2;
                            vY = vPOS_TOP + 13;
                        }

                        // End anchors use the mirrored side, here the left-middle. For types 4–7
                        // that is left+30, the symbol's left edge, not the stored left.
                        if (vKOD_TYPE_BO1 == 1)
                        {
                            vX1 = vPOS_LEFT1;
                            vY1 = vPOS_TOP1 + 80 / 2; 
                        }

                        if (vKOD_TYPE_BO1 == 2 || vKOD_TYPE_BO1 == 3)
                        {
                            vX1 = vPOS_LEFT1;
                            vY1 = vPOS_TOP1 + 40; 
                        }

                        if (vKOD_TYPE_BO1 > 3 && vKOD_TYPE_BO1 < 8)
                        {
                            vX1 = vPOS_LEFT1 + 30;
                            vY1 = vPOS_TOP1 + 40 / 2; 
                        }

                        if (vKOD_TYPE_BO1 == 8)
                        {
                            vX1 = vPOS_LEFT1;
                            vY1 = vPOS_TOP1 + 13;
                        }

                        Point point = new Point(vX, vY);
                        Point point1 = new Point(vX1, vY1);
                        // Kinds 1–4 are straight DrawArrow calls, whose pen has an arrowhead at
                        // the end point, so the head touches the end shape's edge.
                        DrawArrow(graf1, point, point1);
                    }

                    // Kind 2: straight arrow from the start shape's left-middle to the end shape's
                    // right-middle, for right-to-left flow.
                    if (intKOD_CONNECTION == 2)
                    {
                        if (vKOD_TYPE_BO == 1)
                        {
                            vX = vPOS_LEFT;
                            vY = vPOS_TOP + 80 / 2;
                        }

                        if (vKOD_TYPE_BO == 2 || vKOD_TYPE_BO == 3)
                        {
                            vX = vPOS_LEFT;
                            vY = vPOS_TOP + 40;
                        }

                        if (vKOD_TYPE_BO > 3 && vKOD_TYPE_BO < 8)
                        {
                            vX = vPOS_LEFT + 30;
                            vY = vPOS_TOP + 40 / 2;
                        }

                        if (vKOD_TYPE_BO == 8)
                        {
                            vX = vPOS_LEFT;
                            vY = vPOS_TOP + 13;
                        }

                        if (vKOD_TYPE_BO1 == 1)
                        {
                            vX1 = vPOS_LEFT1 + 128;
                            vY1 = vPOS_TOP1 + 80 / 2;
                        }

                        if (vKOD_TYPE_BO1 == 2 || vKOD_TYPE_BO1 == 3)
                        {
                            vX1 = vPOS_LEFT1 + 128;
                            vY1 = vPOS_TOP1 + 40;
                        }

                        if (vKOD_TYPE_BO1 > 3 && vKOD_TYPE_BO1 < 8)
                        {
                            vX1 = vPOS_LEFT1 + 30 + 40;
                            vY1 = vPOS_TOP1 + 40 / 2;
                        }

                        if (vKOD_TYPE_BO1 == 8)
                        {
                            vX1 = vPOS_LEFT1 + 13 * 2;
                            vY1 = vPOS_TOP1 + 13;
                        }

                        Point point = new Point(vX, vY);
                        Point point1 = new Point(vX1, vY1);
                        DrawArrow(graf1, point, point1);
                    }

                    // Kind 3: straight arrow from the start shape's bottom-centre to the end
                    // shape's top-centre, for top-to-bottom flow. Bottom of a 128×80 box is
                    // top+80; of a 40×40 symbol top+40 at x left+50; of the 26×26 shape top+26 at
                    // x left+13.
                    if (intKOD_CONNECTION == 3)
                    {
                        if (vKOD_TYPE_BO == 1)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP + 80;
                        }

                        if (vKOD_TYPE_BO == 2 || vKOD_TYPE_BO == 3)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP + 80;
                        }

                        if (vKOD_TYPE_BO > 3 && vKOD_TYPE_BO < 8)
                        {
                            vX = vPOS_LEFT + 30 + 20;
                            vY = vPOS_TOP + 40;
                        }

                        if (vKOD_TYPE_BO == 8)
                        {
                            vX = vPOS_LEFT + 13;
                            vY = vPOS_TOP + 26;
                        }

                        if (vKOD_TYPE_BO1 == 1)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1;
                        }

                        if (vKOD_TYPE_BO1 == 2 || vKOD_TYPE_BO1 == 3)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1;
                        }

                        if (vKOD_TYPE_BO1 > 3 && vKOD_TYPE_BO1 < 8)
                        {
                            vX1 = vPOS_LEFT1 + 30 + 20;
                            vY1 = vPOS_TOP1;
                        }

                        if (vKOD_TYPE_BO1 == 8)
                        {
                            vX1 = vPOS_LEFT1 + 13;
                            vY1 = vPOS_TOP1;
                        }

                        Point point = new Point(vX, vY);
                        Point point1 = new Point(vX1, vY1);
                        DrawArrow(graf1, point, point1);
                    }

                    // Kind 4: straight arrow from the start shape's top-centre to the end shape's
                    // bottom-centre, for upward flow.
                    if (intKOD_CONNECTION == 4)
                    {
                        if (vKOD_TYPE_BO == 1)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP;
                        }

                        if (vKOD_TYPE_BO == 2 || vKOD_TYPE_BO == 3)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP;
                        }

                        if (vKOD_TYPE_BO > 3 && vKOD_TYPE_BO < 8)
                        {
                            vX = vPOS_LEFT + 30 + 20;
                            vY = vPOS_TOP;
                        }

                        if (vKOD_TYPE_BO == 8)
                        {
                            vX = vPOS_LEFT + 13;
                            vY = vPOS_TOP;
                        }

                        if (vKOD_TYPE_BO1 == 1)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1 + 80;
                        }

                        if (vKOD_TYPE_BO1 == 2 || vKOD_TYPE_BO1 == 3)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1 + 80;
                        }

                        if (vKOD_TYPE_BO1 > 3 && vKOD_TYPE_BO1 < 8)
                        {
                            vX1 = vPOS_LEFT1 + 30 + 20;
                            vY1 = vPOS_TOP1 + 40;
                        }

                        if (vKOD_TYPE_BO1 == 8)
                        {
                            vX1 = vPOS_LEFT1 + 13;
                            vY1 = vPOS_TOP1 + 26;
                        }

                        Point point = new Point(vX, vY);
                        Point point1 = new Point(vX1, vY1);
                        DrawArrow(graf1, point, point1);
                    }

                    // Kind 5: leaves the start shape's bottom-centre and enters the end shape's
                    // left-middle, with one bend.
                    if (intKOD_CONNECTION == 5)
                    {
                        if (vKOD_TYPE_BO == 1)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP + 80;
                        }

                        if (vKOD_TYPE_BO == 2 || vKOD_TYPE_BO == 3)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP + 80;
                        }

                        if (vKOD_TYPE_BO > 3 && vKOD_TYPE_BO < 8)
                        {
                            vX = vPOS_LEFT + 30 + 20;
                            vY = vPOS_TOP + 40;
                        }

                        if (vKOD_TYPE_BO == 8)
                        {
                            vX = vPOS_LEFT + 13;
                            vY = vPOS_TOP + 26;
                        }

                        if (vKOD_TYPE_BO1 == 1)
                        {
                            vX1 = vPOS_LEFT1;
                            vY1 = vPOS_TOP1 + 80 / 2;
                        }

                        if (vKOD_TYPE_BO1 == 2 || vKOD_TYPE_BO1 == 3)
                        {
                            vX1 = vPOS_LEFT1;
                            vY1 = vPOS_TOP1 + 40;
                        }

                        if (vKOD_TYPE_BO1 > 3 && vKOD_TYPE_BO1 < 8)
                        {
                            vX1 = vPOS_LEFT1 + 30;
                            vY1 = vPOS_TOP1 + 40 / 2;
                        }

                        if (vKOD_TYPE_BO1 == 8)
                        {
                            vX1 = vPOS_LEFT1;
                            vY1 = vPOS_TOP1 + 13;
                        }

                        // The bend takes its x from the start and its y from the end, so the route
                        // goes straight down and then horizontally. Example: start anchor
                        // (164,130), end anchor (300,290) gives the bend (164,290).
                        vX2 = vX;
                        vY2 = vY1;

                        DrawArrow5(graf1, vX, vY, vX2, vY2, vX1, vY1);
                    }

                    // Kind 6: from the start shape's bottom-centre, with a bend at (start x, end
                    // y), into the end shape's right-middle, for a target to the lower left.
                    if (intKOD_CONNECTION == 6)
                    {
                        if (vKOD_TYPE_BO == 1)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP + 80;
                        }

                        if (vKOD_TYPE_BO == 2 || vKOD_TYPE_BO == 3)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP + 80;
                        }

                        if (vKOD_TYPE_BO > 3 && vKOD_TYPE_BO < 8)
                        {
                            vX = vPOS_LEFT + 30 + 20;
                            vY = vPOS_TOP + 40;
                        }

                        if (vKOD_TYPE_BO == 8)
                        {
                            vX = vPOS_LEFT + 13;
                            vY = vPOS_TOP + 26;
                        }

                        if (vKOD_TYPE_BO1 == 1)
                        {
                            vX1 = vPOS_LEFT1 + 128;
                            vY1 = vPOS_TOP1 + 80 / 2;
                        }

                        if (vKOD_TYPE_BO1 == 2 || vKOD_TYPE_BO1 == 3)
                        {
                            vX1 = vPOS_LEFT1 + 128;
                            vY1 = vPOS_TOP1 + 40;
                        }

                        if (vKOD_TYPE_BO1 > 3 && vKOD_TYPE_BO1 < 8)
                        {
                            vX1 = vPOS_LEFT1 + 30 + 40;
                            vY1 = vPOS_TOP1 + 40 / 2;
                        }

                        if (vKOD_TYPE_BO1 == 8)
                        {
                            vX1 = vPOS_LEFT1 + 26;
                            vY1 = vPOS_TOP1 + 13;
                        }

                        vX2 = vX;
                        vY2 = vY1;

                        DrawArrow6(graf1, vX, vY, vX2, vY2, vX1, vY1); 
                    }
                    
                    // Kind 7: from the start shape's top-centre, up to the end shape's row, then
                    // across into its left-middle point.
                    if (intKOD_CONNECTION == 7)
                    {
                        if (vKOD_TYPE_BO == 1)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP;
                        }

                        if (vKOD_TYPE_BO == 2 || vKOD_TYPE_BO == 3)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP;
                        }

                        if (vKOD_TYPE_BO > 3 && vKOD_TYPE_BO < 8)
                        {
                            vX = vPOS_LEFT + 30 + 20;
                            vY = vPOS_TOP;
                        }

                        if (vKOD_TYPE_BO == 8)
                        {
                            vX = vPOS_LEFT + 13;
                            vY = vPOS_TOP;
                        }

                        if (vKOD_TYPE_BO1 == 1)
                        {
                            vX1 = vPOS_LEFT1;
                            vY1 = vPOS_TOP1 + 80 / 2;
                        }

                        if (vKOD_TYPE_BO1 == 2 || vKOD_TYPE_BO1 == 3)
                        {
                            vX1 = vPOS_LEFT1;
                            vY1 = vPOS_TOP1 + 40;
                        }

                        if (vKOD_TYPE_BO1 > 3 && vKOD_TYPE_BO1 < 8)
                        {
                            vX1 = vPOS_LEFT1 + 30;
                            vY1 = vPOS_TOP1 + 40 / 2;
                        }

                        if (vKOD_TYPE_BO1 == 8)
                        {
                            vX1 = vPOS_LEFT1;
                            vY1 = vPOS_TOP1 + 13;
                        }

                        vX2 = vX;
                        vY2 = vY1;
                        DrawArrow7(graf1, vX, vY, vX2, vY2, vX1, vY1); 
                    }
                    
                    // Kind 8: from the start shape's top-centre, up to the end shape's row, then
                    // across into its right-middle point.
                    if (intKOD_CONNECTION == 8)
                    {
                        if (vKOD_TYPE_BO == 1)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP;
                        }

                        if (vKOD_TYPE_BO == 2 || vKOD_TYPE_BO == 3)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP;
                        }

                        if (vKOD_TYPE_BO > 3 && vKOD_TYPE_BO < 8)
                        {
                            vX = vPOS_LEFT + 30 + 20;
                            vY = vPOS_TOP;
                        }

                        if (vKOD_TYPE_BO == 8)
                        {
                            vX = vPOS_LEFT + 13;
                            vY = vPOS_TOP;
                        }

                        if (vKOD_TYPE_BO1 == 1)
                        {
                            vX1 = vPOS_LEFT1 + 128;
                            vY1 = vPOS_TOP1 + 80 / 2;
                        }

                        if (vKOD_TYPE_BO1 == 2 || vKOD_TYPE_BO1 == 3)
                        {
                            vX1 = vPOS_LEFT1 + 128;
                            vY1 = vPOS_TOP1 + 40;
                        }

                        if (vKOD_TYPE_BO1 > 3 && vKOD_TYPE_BO1 < 8)
                        {
                            vX1 = vPOS_LEFT1 + 30 + 40;
                            vY1 = vPOS_TOP1 + 40 / 2;
                        }

                        if (vKOD_TYPE_BO1 == 8)
                        {
                            vX1 = vPOS_LEFT1 + 26;
                            vY1 = vPOS_TOP1 + 13;
                        }

                        vX2 = vX;
                        vY2 = vY1;
                        DrawArrow8(graf1, vX, vY, vX2, vY2, vX1, vY1);
                    }
                    
                    // Kind 9: bottom-centre of the start to top-centre of the end with an S-shaped
                    // route, for a target lower down but offset sideways.
                    if (intKOD_CONNECTION == 9)
                    {
                        if (vKOD_TYPE_BO == 1)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP + 80;
                        }

                        if (vKOD_TYPE_BO == 2 || vKOD_TYPE_BO == 3)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP + 80;
                        }

                        if (vKOD_TYPE_BO > 3 && vKOD_TYPE_BO < 8)
                        {
                            vX = vPOS_LEFT + 30 + 20;
                            vY = vPOS_TOP + 40;
                        }

                        if (vKOD_TYPE_BO == 8)
                        {
                            vX = vPOS_LEFT + 13;
                            vY = vPOS_TOP + 26;
                        }

                        if (vKOD_TYPE_BO1 == 1)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1;
                        }

                        if (vKOD_TYPE_BO1 == 2 || vKOD_TYPE_BO1 == 3)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1;
                        }

                        if (vKOD_TYPE_BO1 > 3 && vKOD_TYPE_BO1 < 8)
                        {
                            vX1 = vPOS_LEFT1 + 30 + 20;
                            vY1 = vPOS_TOP1;
                        }

                        if (vKOD_TYPE_BO1 == 8)
                        {
                            vX1 = vPOS_LEFT1 + 13;
                            vY1 = vPOS_TOP1;
                        }

                        // Both bends use the level halfway down. Integer division truncates, so
                        // start y 130 and end y 211 give 130 + 81/2 = 130 + 40 = 170. The route
                        // runs down to y 170, across to the end x, then down to the end.
                        vX2 = vX;
                        vY2 = vY + (vY1 - vY) / 2;
                        vX3 = vX1;
                        vY3 = vY + (vY1 - vY) / 2;
                        DrawArrow9(graf1, vX, vY, vX2, vY2, vX3, vY3, vX1, vY1);
                    }

                    // Kind 10: the upward version of kind 9, from the start shape's top-centre to
                    // the end shape's bottom-centre.
                    if (intKOD_CONNECTION == 10)
                    {
                        if (vKOD_TYPE_BO == 1)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP;
                        }

                        if (vKOD_TYPE_BO == 2 || vKOD_TYPE_BO == 3)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP;
                        }

                        if (vKOD_TYPE_BO > 3 && vKOD_TYPE_BO < 8)
                        {
                            vX = vPOS_LEFT + 30 + 20;
                            vY = vPOS_TOP;
                        }

                        if (vKOD_TYPE_BO == 8)
                        {
                            vX = vPOS_LEFT + 13;
                            vY = vPOS_TOP;
                        }

                        if (vKOD_TYPE_BO1 == 1)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1 + 80;
                        }

                        if (vKOD_TYPE_BO1 == 2 || vKOD_TYPE_BO1 == 3)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1 + 80;
                        }

                        if (vKOD_TYPE_BO1 > 3 && vKOD_TYPE_BO1 < 8)
                        {
                            vX1 = vPOS_LEFT1 + 30 + 20;
                            vY1 = vPOS_TOP1 + 40;
                        }

                        if (vKOD_TYPE_BO1 == 8)
                        {
                            vX1 = vPOS_LEFT1 + 13;
                            vY1 = vPOS_TOP1 + 26;
                        }

                        // The middle level is measured from the end anchor. Example: start y 300
                        // and end y 180 give 180 + 120/2 = 240, so the route goes up to 240,
                        // across, then up to 180.
                        vX2 = vX;
                        vY2 = vY1 + (vY - vY1) / 2;
                        vX3 = vX1;
                        vY3 = vY1 + (vY - vY1) / 2;
                        DrawArrow10(graf1, vX, vY, vX2, vY2, vX3, vY3, vX1, vY1);
                    }

                    // Kind 11: from the start shape's left-middle to the end shape's top-centre,
                    // with one bend.
                    if (intKOD_CONNECTION == 11)
                    {
                        if (vKOD_TYPE_BO == 1)
                        {
                            vX = vPOS_LEFT;
                            vY = vPOS_TOP + 80 / 2;
                        }

                        if (vKOD_TYPE_BO == 2 || vKOD_TYPE_BO == 3)
                        {
                            vX = vPOS_LEFT;
                            vY = vPOS_TOP + 40;
                        }

                        if (vKOD_TYPE_BO > 3 && vKOD_TYPE_BO < 8)
                        {
                            vX = vPOS_LEFT + 30;
                            vY = vPOS_TOP + 40 / 2;
                        }

                        if (vKOD_TYPE_BO == 8)
                        {
                            vX = vPOS_LEFT;
                            vY = vPOS_TOP + 13;
                        }

                        if (vKOD_TYPE_BO1 == 1)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1;
                        }

                        if (vKOD_TYPE_BO1 == 2 || vKOD_TYPE_BO1 == 3)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1;
                        }

                        if (vKOD_TYPE_BO1 > 3 && vKOD_TYPE_BO1 < 8)
                        {
                            vX1 = vPOS_LEFT1 + 30 + 20;
                            vY1 = vPOS_TOP1;
                        }

                        if (vKOD_TYPE_BO1 == 8)
                        {
                            vX1 = vPOS_LEFT1 + 13;
                            vY1 = vPOS_TOP1;
                        }

                        // Here the bend takes the end's x and the start's y, the opposite of kinds
                        // 5–8, so the route is horizontal first and then vertical.
                        vX2 = vX1;
                        vY2 = vY;
                        DrawArrow11(graf1, vX, vY, vX2, vY2, vX1, vY1);

                    }
                    
                    // Kind 12: from the start shape's right-middle across to above the end shape,
                    // then down into its top-centre.
                    if (intKOD_CONNECTION == 12)
                    {
                        if (vKOD_TYPE_BO == 1)
                        {
                            vX = vPOS_LEFT + 128;
                            vY = vPOS_TOP + 80 / 2;
                        }

                        if (vKOD_TYPE_BO == 2 || vKOD_TYPE_BO == 3)
                        {
                            vX = vPOS_LEFT + 128;
                            vY = vPOS_TOP + 40;
                        }

                        if (vKOD_TYPE_BO > 3 && vKOD_TYPE_BO < 8)
                        {
                            vX = vPOS_LEFT + 30 + 40;
                            vY = vPOS_TOP + 40 / 2;
                        }

                        if (vKOD_TYPE_BO == 8)
                        {
                            vX = vPOS_LEFT + 13 * 2;
                            vY = vPOS_TOP + 13;
                        }

                        if (vKOD_TYPE_BO1 == 1)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1;
                        }

                        if (vKOD_TYPE_BO1 == 2 || vKOD_TYPE_BO1 == 3)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1;
                        }

                        if (vKOD_TYPE_BO1 > 3 && vKOD_TYPE_BO1 < 8)
                        {
                            vX1 = vPOS_LEFT1 + 30 + 20;
                            vY1 = vPOS_TOP1;
                        }

                        if (vKOD_TYPE_BO1 == 8)
                        {
                            vX1 = vPOS_LEFT1 + 13;
                            vY1 = vPOS_TOP1;
                        }

                        vX2 = vX1;
                        vY2 = vY;
                        DrawArrow12(graf1, vX, vY, vX2, vY2, vX1, vY1);
                    }
                    
                    // Kind 13: bottom-centre to bottom-centre. Both bends sit 20 pixels below the
                    // start anchor, not below the lower of the two shapes.
                    if (intKOD_CONNECTION == 13)
                    {
                        if (vKOD_TYPE_BO == 1)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP + 80;
                        }

                        if (vKOD_TYPE_BO == 2 || vKOD_TYPE_BO == 3)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP + 80;
                        }

                        if (vKOD_TYPE_BO > 3 && vKOD_TYPE_BO < 8)
                        {
                            vX = vPOS_LEFT + 30 + 20;
                            vY = vPOS_TOP + 40;
                        }

                        if (vKOD_TYPE_BO == 8)
                        {
                            vX = vPOS_LEFT + 13;
                            vY = vPOS_TOP + 26;
                        }

                        if (vKOD_TYPE_BO1 == 1)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1 + 80;
                        }

                        if (vKOD_TYPE_BO1 == 2 || vKOD_TYPE_BO1 == 3)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1 + 80;
                        }

                        if (vKOD_TYPE_BO1 > 3 && vKOD_TYPE_BO1 < 8)
                        {
                            vX1 = vPOS_LEFT1 + 30 + 20;
                            vY1 = vPOS_TOP1 + 40;
                        }

                        if (vKOD_TYPE_BO1 == 8)
                        {
                            vX1 = vPOS_LEFT1 + 13;
                            vY1 = vPOS_TOP1 + 26;
                        }

                        // Example: start anchor (164,130) and end anchor (420,130) give bends
                        // (164,150) and (420,150). The route dips 20 pixels, runs across and comes
                        // back up into the end shape's bottom.
                        vX2 = vX;
                        vY2 = vY + 20;
                        vX3 = vX1;
                        vY3 = vY + 20;
                        DrawArrow13(graf1, vX, vY, vX2, vY2, vX3, vY3, vX1, vY1);
                    }
                    
                    // Kind 14 computes exactly the same anchors and bends as kind 13 and draws
                    // them through DrawArrow14.
                    if (intKOD_CONNECTION == 14)
                    {
                        if (vKOD_TYPE_BO == 1)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP + 80;
                        }

                        if (vKOD_TYPE_BO == 2 || vKOD_TYPE_BO == 3)
                        {
                            vX = vPOS_LEFT + 64;
                            vY = vPOS_TOP + 80;
                        }

                        if (vKOD_TYPE_BO > 3 && vKOD_TYPE_BO < 8)
                        {
                            vX = vPOS_LEFT + 30 + 20;
                            vY = vPOS_TOP + 40;
                        }

                        if (vKOD_TYPE_BO == 8)
                        {
                            vX = vPOS_LEFT + 13;
                            vY = vPOS_TOP + 26;
                        }

                        if (vKOD_TYPE_BO1 == 1)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1 + 80;
                        }

                        if (vKOD_TYPE_BO1 == 2 || vKOD_TYPE_BO1 == 3)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1 + 80;
                        }

                        if (vKOD_TYPE_BO1 > 3 && vKOD_TYPE_BO1 < 8)
                        {
                            vX1 = vPOS_LEFT1 + 30 + 20;
                            vY1 = vPOS_TOP1 + 40;
                        }

                        if (vKOD_TYPE_BO1 == 8)
                        {
                            vX1 = vPOS_LEFT1 + 13;
                            vY1 = vPOS_TOP1 + 26;
                        }
                        
                        vX2 = vX;
                        vY2 = vY + 20;
                        vX3 = vX1;
                        vY3 = vY + 20;
                        DrawArrow14(graf1, vX, vY, vX2, vY2, vX3, vY3, vX1, vY1);
                    }

                    // Kind 15: from the start shape's left-middle across to below or above the end
                    // shape, then vertical into its bottom-centre.
                    if (intKOD_CONNECTION == 15)
                    {
                        if (vKOD_TYPE_BO == 1)
                        {
                            vX = vPOS_LEFT;
                            vY = vPOS_TOP + 80 / 2;
                        }

                        if (vKOD_TYPE_BO == 2 || vKOD_TYPE_BO == 3)
                        {
                            vX = vPOS_LEFT;
                            vY = vPOS_TOP + 40;
                        }

                        if (vKOD_TYPE_BO > 3 && vKOD_TYPE_BO < 8)
                        {
                            vX = vPOS_LEFT + 30;
                            vY = vPOS_TOP + 40 / 2;
                        }

                        if (vKOD_TYPE_BO == 8)
                        {
                            vX = vPOS_LEFT;
                            vY = vPOS_TOP + 13;
                        }

                        if (vKOD_TYPE_BO1 == 1)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1 + 80;
                        }

                        if (vKOD_TYPE_BO1 == 2 || vKOD_TYPE_BO1 == 3)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1 + 80;
                        }

                        if (vKOD_TYPE_BO1 > 3 && vKOD_TYPE_BO1 < 8)
                        {
                            vX1 = vPOS_LEFT1 + 30 + 20;
                            vY1 = vPOS_TOP1 + 40;
                        }

                        if (vKOD_TYPE_BO1 == 8)
                        {
                            vX1 = vPOS_LEFT1 + 13;
                            vY1 = vPOS_TOP1 + 26;
                        }

                        // Horizontal first: the bend is at (end x, start y).
                        vX2 = vX1;
                        vY2 = vY;
                        DrawArrow15(graf1, vX, vY, vX2, vY2, vX1, vY1);

                    }
                    
                    // Kind 16: from the start shape's right-middle across, then vertical into the
                    // end shape's bottom-centre.
                    if (intKOD_CONNECTION == 16)
                    {
                        if (vKOD_TYPE_BO == 1)
                        {
                            vX = vPOS_LEFT + 128;
                            vY = vPOS_TOP + 80 / 2;
                        }

                        if (vKOD_TYPE_BO == 2 || vKOD_TYPE_BO == 3)
                        {
                            vX = vPOS_LEFT + 128;
                            vY = vPOS_TOP + 40;
                        }

                        if (vKOD_TYPE_BO > 3 && vKOD_TYPE_BO < 8)
                        {
                            vX = vPOS_LEFT + 30 + 40;
                            vY = vPOS_TOP + 40 / 2;
                        }

                        if (vKOD_TYPE_BO == 8)
                        {
                            vX = vPOS_LEFT + 13 * 2;
                            vY = vPOS_TOP + 13;
                        }

                        if (vKOD_TYPE_BO1 == 1)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1 + 80;
                        }

                        if (vKOD_TYPE_BO1 == 2 || vKOD_TYPE_BO1 == 3)
                        {
                            vX1 = vPOS_LEFT1 + 64;
                            vY1 = vPOS_TOP1 + 80;
                        }

                        if (vKOD_TYPE_BO1 > 3 && vKOD_TYPE_BO1 < 8)
                        {
                            vX1 = vPOS_LEFT1 + 30 + 20;
                            vY1 = vPOS_TOP1 + 40;
                        }

                        if (vKOD_TYPE_BO1 == 8)
                        {
                            vX1 = vPOS_LEFT1 + 13;
                            vY1 = vPOS_TOP1 + 26;
                        }                     

                        vX2 = vX1;
                        vY2 = vY;
                        DrawArrow16(graf1, vX, vY, vX2, vY2, vX1, vY1);
                    }
      
                }
            }

            // Reached after the Graphics block has ended, so the bitmap is complete. An existing
            // file of the same name is deleted, so the new image always replaces it.
            if (File.Exists(pngPath))
            {
                File.Delete(pngPath);
            }

            // Saved with no format argument to the .png path built above; then the bitmap and the
            // border pen are disposed.
            bmF.Save(pngPath);
            bmF.Dispose();
            blackPen.Dispose();

            // The caller gets back the full path of the file just written.
            return pngPath;
        }

        /// <summary>
        /// Gets the start-event interval series for one run and draws it through BaseDrawHistogram.
        /// It always returns 0 and ignores BaseDrawHistogram's result. Any exception from parsing
        /// or charting reaches the caller unchanged.
        /// </summary>
        public static int DrawHistogram(string connectionString, string sIdRun, string filename, Int64 pID_Event_START)
        {
            string STRING_VALUE = Cl_MODELING.TAKE_STRING_INTERVAL_EVENT_START_CHAIN(connectionString, sIdRun, pID_Event_START);

            int intResult = BaseDrawHistogram(filename, STRING_VALUE, "Интервал поступлен. событий в сек-дах.");
            return 0;
        }

        /// <summary>
        /// Same data source and axis title as DrawHistogram; it also returns 0 in every case that
        /// does not throw.
        /// </summary>
        public static int DrawHistogramEventStart(string connectionString, string sIdRun, string filename,
     Int64 pID_Event_START)
        {
            string STRING_VALUE = Cl_MODELING.TAKE_STRING_INTERVAL_EVENT_START_CHAIN(connectionString, sIdRun, pID_Event_START);
            int intResult = BaseDrawHistogram(filename, STRING_VALUE, "Интервал поступлен. событий в сек-дах.");
            return 0;
        }

        /// <summary>
        /// Like the start-event version but with the finish-event interval series and a different
        /// axis title.
        /// </summary>
        public static int DrawHistogramEventFinish(string connectionString, string sIdRun, string filename, Int64 pID_Event_FINISH)
        {
            string STRING_VALUE = Cl_MODELING.TAKE_STRING_INTERVAL_EVENT_FINISH_CHAIN(connectionString, sIdRun, pID_Event_FINISH);
            int intResult = BaseDrawHistogram(filename, STRING_VALUE, "Интервал поступления событий в сек.");
            return 0;
        }

        /// <summary>
        /// Histogram of the chain execution time between the given start and finish events, drawn
        /// through BaseDrawHistogram.
        /// </summary>
        public static int DrawHistogramPerfomChain(string connectionString, string sIdRun, string filename, Int64 pID_Event_START
        , Int64 pID_Event_FINISH)
        {
            string STRING_VALUE = Cl_MODELING.TAKE_STRING_TIME_PERFOM_CHAIN(connectionString, sIdRun, pID_Event_START, pID_Event_FINISH);
            int intResult = BaseDrawHistogram(filename, STRING_VALUE, "Интервал поступлен. событий в сек.");
           
            return 0;
        }
        /// <summary>
        /// Returns -99 without creating or touching any file when the fetched queue-time string is
        /// exactly "0", so callers can tell that there was no data. Otherwise it draws the
        /// histogram and returns 0.
        /// </summary>
        public static int DrawHistogramQueue(string connectionString, string sIdRun, string filename)
        {
            string STRING_VALUE = Cl_MODELING.TAKE_STRING_TIME_QUEUE(connectionString, sIdRun);
            if (STRING_VALUE == "0") { return -99; }
            BaseDrawHistogram(filename, STRING_VALUE, "Время в очереди");
            return 0;
        }

        /// <summary>
        /// Same rule as DrawHistogramQueue: "0" from the source gives -99 and no file. Any other
        /// string is drawn with the same axis title.
        /// </summary>
        public static int DrawHistogramDelayBunker(string connectionString, string sIdRun, string filename)
        {
            string STRING_VALUE = Cl_MODELING.TAKE_STRING_TIME_QUEUE_BUNKER(connectionString, sIdRun);
            if (STRING_VALUE == "0") { return -99; }
            BaseDrawHistogram(filename, STRING_VALUE, "Время в очереди");
            return 0;
        }

        /// <summary>
        /// Builds a ten-range percentage histogram of an output-event series and saves it as a
        /// JPEG. The values come as one '='-separated string. The binning steps are the same as in
        /// BaseDrawHistogram, but the x values are passed to the chart directly instead of custom
        /// labels.
        /// </summary>
        public static int DrawHistogramEventOut(string connectionString, string sIdRun, Int64 ID_Event_Out, string filename)
        {
            string STRING_VALUE = Cl_MODELING.TAKE_STRING_EVENT_OUT_MODELING(connectionString, sIdRun, ID_Event_Out);
            STRING_VALUE = STRING_VALUE.TrimEnd('=');
            string[] mass = STRING_VALUE.Split('=');
            int n = mass.Length;

            double[] xR = new double[n];
            int[] y = new int[10];

            for (int i = 0; i < n; i++)
            {
                xR[i] = Convert.ToDouble(mass[i]);
            }

            int m = 10; //количество выводимых диапазонов
            int[] mm = new int[m];

            // Max and Min throw InvalidOperationException on an empty array. Here n is at least 1
            // after Split, so an empty input fails earlier, at the conversion step.
            double max_x = xR.Max();
            double min_x = xR.Min();
            double delta = max_x - min_x;

            // Width of each of the ten ranges. Example: values from 2 to 52 give delta 50 and
            // ranges 5 wide: [2,7), [7,12) … [47,52].
            double delta_min = delta / m;

            for (int i = 0; i < n; i++)
            {
                // Each value is tested against all ten ranges. All but the last are half-open, so
                // a value on a boundary is counted only in the higher range. If all values are
                // equal, delta_min is 0, every half-open test fails, and all values land in mm[9].
                if (xR[i] >= min_x && xR[i] < min_x + delta_min) { mm[0]++; }
                if (xR[i] >= min_x + delta_min && xR[i] < min_x + 2 * delta_min) { mm[1]++; }
                if (xR[i] >= min_x + 2 * delta_min && xR[i] < min_x + 3 * delta_min) { mm[2]++; }
                if (xR[i] >= min_x + 3 * delta_min && xR[i] < min_x + 4 * delta_min) { mm[3]++; }
                if (xR[i] >= min_x + 4 * delta_min && xR[i] < min_x + 5 * delta_min) { mm[4]++; }

                if (xR[i] >= min_x + 5 * delta_min && xR[i] < min_x + 6 * delta_min) { mm[5]++; }
                if (xR[i] >= min_x + 6 * delta_min && xR[i] < min_x + 7 * delta_min) { mm[6]++; }
                if (xR[i] >= min_x + 7 * delta_min && xR[i] < min_x + 8 * delta_min) { mm[7]++; }
                if (xR[i] >= min_x + 8 * delta_min && xR[i] < min_x + 9 * delta_min) { mm[8]++; }
                // The last range is closed on the right so the maximum value, which equals min_x +
                // 10·delta_min, is counted.
                if (xR[i] >= min_x + 9 * delta_min && xR[i] <= min_x + 10 * delta_min) { mm[9]++; }
            }

            for (int i = 0; i < 10; i++)
            {
                // Counts become percentages of n, rounded by Convert.ToInt32, which rounds halves
                // to the nearest even number. Example: 1 of 8 values gives 12.5 and then 12, so
                // the ten rounded values need not add up to 100.
                double rr = 100.0 * (Convert.ToDouble(mm[i]) / Convert.ToDouble(n));
                y[i] = Convert.ToInt32(rr);
            }

            double[] x = new double[m];
            for (int j = 0; j < m; j++)
            {
                // x holds each range's left edge. With the 2–52 example: 2, 7, 12 … 47, so the
                // right end 52 is not plotted.
                x[j] = min_x + j * delta_min;
            }

            // The chart is built in code and never added to a form; it is used only to render the
            // image that SaveImage writes.
            Chart chart1 = new Chart();

            ((System.ComponentModel.ISupportInitialize)(chart1)).BeginInit();

            ChartArea chartArea1 = new ChartArea();

            Legend legend1 = new Legend();

            Series series1 = new Series();
            chartArea1.Name = "ChartArea1";
            chart1.ChartAreas.Add(chartArea1);
            legend1.Name = "Legend1";
            chart1.Legends.Add(legend1);
            // Location and TabIndex only matter on a form. The saved image size comes from Size,
            // here 384×300 pixels.
            chart1.Location = new System.Drawing.Point(423, 266);
            chart1.Name = "chart1";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = "Вероятность";
            chart1.Series.Add(series1);
            chart1.Size = new System.Drawing.Size(384, 300);
            chart1.TabIndex = 12;
            chart1.Text = "chart1";

            ((System.ComponentModel.ISupportInitialize)(chart1)).EndInit();

            chart1.ChartAreas[0].AxisX.Title = "Интервал поступления событий";
            chart1.ChartAreas[0].AxisX.TitleForeColor = Color.Red;

            // Binds the ten left edges to the ten percentages. The legend shows the series name.
            chart1.Series[0].Points.DataBindXY(x, y);

            chart1.DataBind();

            // Deletes the old image so SaveImage writes a new file under the same name.
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            // Always written as JPEG, whatever extension the file name has.
            chart1.SaveImage(filename, ImageFormat.Jpeg);

            return 0;
        }

        /// <summary>
        /// Same binning and chart as DrawHistogramEventOut, but the series comes from the
        /// interim-event source for the given event id.
        /// </summary>
        public static int DrawHistogramEventInterim(string connectionString, string sIdRun, Int64 ID_Event_Out, string filename)
        {
            string STRING_VALUE = Cl_MODELING.TAKE_STRING_EVENT_INTERIM_MODELING(connectionString, sIdRun, ID_Event_Out);
            STRING_VALUE = STRING_VALUE.TrimEnd('=');
            string[] mass = STRING_VALUE.Split('=');
            int n = mass.Length;

            double[] xR = new double[n];
            int[] y = new int[10];

            for (int i = 0; i < n; i++)
            {
                xR[i] = Convert.ToDouble(mass[i]);
            }

            int m = 10; //количество выводимых диапазонов
            int[] mm = new int[m];

            double max_x = xR.Max();
            double min_x = xR.Min();
            double delta = max_x - min_x;

            double delta_min = delta / m;

            for (int i = 0; i < n; i++)
            {
                if (xR[i] >= min_x && xR[i] < min_x + delta_min) { mm[0]++; }
                if (xR[i] >= min_x + delta_min && xR[i] < min_x + 2 * delta_min) { mm[1]++; }
                if (xR[i] >= min_x + 2 * delta_min && xR[i] < min_x + 3 * delta_min) { mm[2]++; }
                if (xR[i] >= min_x + 3 * delta_min && xR[i] < min_x + 4 * delta_min) { mm[3]++; }
                if (xR[i] >= min_x + 4 * delta_min && xR[i] < min_x + 5 * delta_min) { mm[4]++; }

                if (xR[i] >= min_x + 5 * delta_min && xR[i] < min_x + 6 * delta_min) { mm[5]++; }
                if (xR[i] >= min_x + 6 * delta_min && xR[i] < min_x + 7 * delta_min) { mm[6]++; }
                if (xR[i] >= min_x + 7 * delta_min && xR[i] < min_x + 8 * delta_min) { mm[7]++; }
                if (xR[i] >= min_x + 8 * delta_min && xR[i] < min_x + 9 * delta_min) { mm[8]++; }
                if (xR[i] >= min_x + 9 * delta_min && xR[i] <= min_x + 10 * delta_min) { mm[9]++; }
            }

            for (int i = 0; i < 10; i++)
            {
                double rr = 100.0 * (Convert.ToDouble(mm[i]) / Convert.ToDouble(n));
                y[i] = Convert.ToInt32(rr);
            }

            double[] x = new double[m];
            for (int j = 0; j < m; j++)
            {
                x[j] = min_x + j * delta_min;
            }

            Chart chart1 = new Chart();

            ((System.ComponentModel.ISupportInitialize)(chart1)).BeginInit();

            ChartArea chartArea1 = new ChartArea();

            Legend legend1 = new Legend();

            Series series1 = new Series();
            chartArea1.Name = "ChartArea1";
            chart1.ChartAreas.Add(chartArea1);
            legend1.Name = "Legend1";
            chart1.Legends.Add(legend1);
            chart1.Location = new System.Drawing.Point(423, 266);
            chart1.Name = "chart1";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = "Вероятность";
            chart1.Series.Add(series1);
            chart1.Size = new System.Drawing.Size(384, 300);
            chart1.TabIndex = 12;
            chart1.Text = "chart1";

            ((System.ComponentModel.ISupportInitialize)(chart1)).EndInit();

            chart1.ChartAreas[0].AxisX.Title = "Интервал поступления событий";
            chart1.ChartAreas[0].AxisX.TitleForeColor = Color.Red;

            chart1.Series[0].Points.DataBindXY(x, y);

            chart1.DataBind();

            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            chart1.SaveImage(filename, ImageFormat.Jpeg);

            return 0;
        }


        /// <summary>
        /// Same as DrawHistogramEventInterim but reads the synchronised interim-event series.
        /// </summary>
        public static int DrawHistogramEventInterimSynch(string connectionString, string sIdRun, Int64 ID_Event_Out, string filename)
        {
            string STRING_VALUE = Cl_MODELING.TAKE_STRING_EVENT_INTERIM_MODELING_SYNCH(connectionString, sIdRun, ID_Event_Out);
            STRING_VALUE = STRING_VALUE.TrimEnd('=');
            string[] mass = STRING_VALUE.Split('=');
            int n = mass.Length;

            double[] xR = new double[n];
            int[] y = new int[10];

            for (int i = 0; i < n; i++)
            {
                xR[i] = Convert.ToDouble(mass[i]);
            }

            int m = 10; //количество выводимых диапазонов
            int[] mm = new int[m];

            double max_x = xR.Max();
            double min_x = xR.Min();
            double delta = max_x - min_x;

            double delta_min = delta / m;

            for (int i = 0; i < n; i++)
            {
                if (xR[i] >= min_x && xR[i] < min_x + delta_min) { mm[0]++; }
                if (xR[i] >= min_x + delta_min && xR[i] < min_x + 2 * delta_min) { mm[1]++; }
                if (xR[i] >= min_x + 2 * delta_min && xR[i] < min_x + 3 * delta_min) { mm[2]++; }
                if (xR[i] >= min_x + 3 * delta_min && xR[i] < min_x + 4 * delta_min) { mm[3]++; }
                if (xR[i] >= min_x + 4 * delta_min && xR[i] < min_x + 5 * delta_min) { mm[4]++; }

                if (xR[i] >= min_x + 5 * delta_min && xR[i] < min_x + 6 * delta_min) { mm[5]++; }
                if (xR[i] >= min_x + 6 * delta_min && xR[i] < min_x + 7 * delta_min) { mm[6]++; }
                if (xR[i] >= min_x + 7 * delta_min && xR[i] < min_x + 8 * delta_min) { mm[7]++; }
                if (xR[i] >= min_x + 8 * delta_min && xR[i] < min_x + 9 * delta_min) { mm[8]++; }
                if (xR[i] >= min_x + 9 * delta_min && xR[i] <= min_x + 10 * delta_min) { mm[9]++; }
            }

            for (int i = 0; i < 10; i++)
            {
                double rr = 100.0 * (Convert.ToDouble(mm[i]) / Convert.ToDouble(n));
                y[i] = Convert.ToInt32(rr);
            }

            double[] x = new double[m];
            for (int j = 0; j < m; j++)
            {
                x[j] = min_x + j * delta_min;
            }

            Chart chart1 = new Chart();

            ((System.ComponentModel.ISupportInitialize)(chart1)).BeginInit();

            ChartArea chartArea1 = new ChartArea();

            Legend legend1 = new Legend();

            Series series1 = new Series();
            chartArea1.Name = "ChartArea1";
            chart1.ChartAreas.Add(chartArea1);
            legend1.Name = "Legend1";
            chart1.Legends.Add(legend1);
            chart1.Location = new System.Drawing.Point(423, 266);
            chart1.Name = "chart1";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = "Вероятность";
            chart1.Series.Add(series1);
            chart1.Size = new System.Drawing.Size(384, 300);
            chart1.TabIndex = 12;
            chart1.Text = "chart1";

            ((System.ComponentModel.ISupportInitialize)(chart1)).EndInit();

            chart1.ChartAreas[0].AxisX.Title = "Интервал поступления событий";
            chart1.ChartAreas[0].AxisX.TitleForeColor = Color.Red;

            chart1.Series[0].Points.DataBindXY(x, y);

            chart1.DataBind();

            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            chart1.SaveImage(filename, ImageFormat.Jpeg);

            return 0;
        }

        /// <summary>
        /// Histogram of execution times between two events. signCoEvent picks the source: 0 uses
        /// the to-end variant, 1 the plain one, 2 the synchronised one.
        /// </summary>
        public static int DrawHistogramTimePerfom(string connectionString, string sIdRun, Int64 ID_Event_Start, Int64 ID_Event_Finish
        , Int32 signCoEvent, string filename)
        {
            string STRING_VALUE = "";

            if (signCoEvent == 0)
            {
                STRING_VALUE = Cl_MODELING.TAKE_STRING_TIME_PERFOM_MODELING_TO_END(connectionString, sIdRun, ID_Event_Start, ID_Event_Finish);
            }

            if (signCoEvent == 1)
                {
                STRING_VALUE = Cl_MODELING.TAKE_STRING_TIME_PERFOM_MODELING(connectionString, sIdRun, ID_Event_Start, ID_Event_Finish);
                }

            if (signCoEvent == 2)
            {
                STRING_VALUE = Cl_MODELING.TAKE_STRING_TIME_PERFOM_MODELING_SYNC(connectionString, sIdRun, ID_Event_Start, ID_Event_Finish);
            }

            // From here on the code matches DrawHistogramEventOut, apart from the x-axis title.
            STRING_VALUE = STRING_VALUE.TrimEnd('=');
            string[] mass = STRING_VALUE.Split('=');
            int n = mass.Length;

            double[] xR = new double[n];
            int[] y = new int[10];

            for (int i = 0; i < n; i++)
            {
                xR[i] = Convert.ToDouble(mass[i]);
            }

            int m = 10; //количество выводимых диапазонов
            int[] mm = new int[m];

            double max_x = xR.Max();
            double min_x = xR.Min();
            double delta = max_x - min_x;

            double delta_min = delta / m;

            for (int i = 0; i < n; i++)
            {
                if (xR[i] >= min_x && xR[i] < min_x + delta_min) { mm[0]++; }
                if (xR[i] >= min_x + delta_min && xR[i] < min_x + 2 * delta_min) { mm[1]++; }
                if (xR[i] >= min_x + 2 * delta_min && xR[i] < min_x + 3 * delta_min) { mm[2]++; }
                if (xR[i] >= min_x + 3 * delta_min && xR[i] < min_x + 4 * delta_min) { mm[3]++; }
                if (xR[i] >= min_x + 4 * delta_min && xR[i] < min_x + 5 * delta_min) { mm[4]++; }

                if (xR[i] >= min_x + 5 * delta_min && xR[i] < min_x + 6 * delta_min) { mm[5]++; }
                if (xR[i] >= min_x + 6 * delta_min && xR[i] < min_x + 7 * delta_min) { mm[6]++; }
                if (xR[i] >= min_x + 7 * delta_min && xR[i] < min_x + 8 * delta_min) { mm[7]++; }
                if (xR[i] >= min_x + 8 * delta_min && xR[i] < min_x + 9 * delta_min) { mm[8]++; }
                if (xR[i] >= min_x + 9 * delta_min && xR[i] <= min_x + 10 * delta_min) { mm[9]++; }
            }

            for (int i = 0; i < 10; i++)
            {
                double rr = 100.0 * (Convert.ToDouble(mm[i]) / Convert.ToDouble(n));
                y[i] = Convert.ToInt32(rr);
            }

            double[] x = new double[m];
            for (int j = 0; j < m; j++)
            {
                x[j] = min_x + j * delta_min;
            }

            Chart chart1 = new Chart();

            ((System.ComponentModel.ISupportInitialize)(chart1)).BeginInit();

            ChartArea chartArea1 = new ChartArea();

            Legend legend1 = new Legend();

            Series series1 = new Series();
            chartArea1.Name = "ChartArea1";
            chart1.ChartAreas.Add(chartArea1);
            legend1.Name = "Legend1";
            chart1.Legends.Add(legend1);
            chart1.Location = new System.Drawing.Point(423, 266);
            chart1.Name = "chart1";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = "Вероятность";
            chart1.Series.Add(series1);
            chart1.Size = new System.Drawing.Size(384, 300);
            chart1.TabIndex = 12;
            chart1.Text = "chart1";

            ((System.ComponentModel.ISupportInitialize)(chart1)).EndInit();

            chart1.ChartAreas[0].AxisX.Title = "Время выполнения";
            chart1.ChartAreas[0].AxisX.TitleForeColor = Color.Red;

            chart1.Series[0].Points.DataBindXY(x, y);

            chart1.DataBind();

            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            chart1.SaveImage(filename, ImageFormat.Jpeg);

            return 0;
        }

        /// <summary>
        /// Histogram of a summed parameter per token between two events. The values arrive as a
        /// List&lt;double&gt;, so no string parsing is needed; the binning and the 425×330 JPEG
        /// output follow the same steps as the other histograms.
        /// </summary>
        public static int DrawHistogramSumParam(string connectionString, string sIdRun, string filename,
     Int64 pID_EVENT_IN, Int64 pID_EVENT_OUT, string pNAME_PARAM, string pUNIT_MEASURE)
        {
            List<double> list_Value = Cl_MODELING.GET_MODELING_LIST_SUM_PARAM_FOR_TOKEN(connectionString, sIdRun,
                pID_EVENT_IN, pID_EVENT_OUT, pNAME_PARAM, pUNIT_MEASURE);

            int cList = list_Value.Count;

            double[] xR = new double[cList];
            int[] y = new int[10];

            // iCur starts at -1 and is incremented before each write, so the list's values fill
            // xR[0] … xR[cList−1] in list order.
            int iCur = -1;
            foreach (double row in list_Value)
            {
                double vXR = (double)row;
                iCur++;
                xR[iCur] = vXR;
            }

            int m = 10; //количество выводимых диапазонов
            int[] mm = new int[m];

            // An empty list gives a zero-length array, and Max throws InvalidOperationException,
            // so no file is written.
            double max_x = xR.Max();
            double min_x = xR.Min();
            double delta = max_x - min_x;

            double delta_min = delta / m;

            for (int i = 0; i < cList; i++)
            {
                if (xR[i] >= min_x && xR[i] < min_x + delta_min) { mm[0]++; }
                if (xR[i] >= min_x + delta_min && xR[i] < min_x + 2 * delta_min) { mm[1]++; }
                if (xR[i] >= min_x + 2 * delta_min && xR[i] < min_x + 3 * delta_min) { mm[2]++; }
                if (xR[i] >= min_x + 3 * delta_min && xR[i] < min_x + 4 * delta_min) { mm[3]++; }
                if (xR[i] >= min_x + 4 * delta_min && xR[i] < min_x + 5 * delta_min) { mm[4]++; }

                if (xR[i] >= min_x + 5 * delta_min && xR[i] < min_x + 6 * delta_min) { mm[5]++; }
                if (xR[i] >= min_x + 6 * delta_min && xR[i] < min_x + 7 * delta_min) { mm[6]++; }
                if (xR[i] >= min_x + 7 * delta_min && xR[i] < min_x + 8 * delta_min) { mm[7]++; }
                if (xR[i] >= min_x + 8 * delta_min && xR[i] < min_x + 9 * delta_min) { mm[8]++; }
                if (xR[i] >= min_x + 9 * delta_min && xR[i] <= min_x + 10 * delta_min) { mm[9]++; }
            }

            for (int i = 0; i < 10; i++)
            {
                // Percentages are taken of the list count cList; with an empty list the code has
                // already thrown above.
                double rr = 100.0 * (Convert.ToDouble(mm[i]) / Convert.ToDouble(cList));
                y[i] = Convert.ToInt32(rr);
            }

            double[] x = new double[m];
            for (int j = 0; j < m; j++)
            {
                x[j] = min_x + j * delta_min;
            }

            Chart chart1 = new Chart();

            ((System.ComponentModel.ISupportInitialize)(chart1)).BeginInit();

            ChartArea chartArea1 = new ChartArea();

            Legend legend1 = new Legend();

            Series series1 = new Series();
            chartArea1.Name = "ChartArea1";
            chart1.ChartAreas.Add(chartArea1);
            legend1.Name = "Legend1";
            chart1.Legends.Add(legend1);
            chart1.Location = new System.Drawing.Point(430, 335);
            chart1.Name = "chart1";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = "Вероятность";
            chart1.Series.Add(series1);
            chart1.Size = new System.Drawing.Size(425, 330);
            chart1.TabIndex = 12;
            chart1.Text = "chart1";

            ((System.ComponentModel.ISupportInitialize)(chart1)).EndInit();

            chart1.ChartAreas[0].AxisX.Title = "Значение параметра";
            chart1.ChartAreas[0].AxisX.TitleForeColor = Color.Red;

            chart1.Series[0].Points.DataBindXY(x, y);

            chart1.DataBind();

            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            chart1.SaveImage(filename, ImageFormat.Jpeg);

            return 0;
        }

        /// <summary>
        /// Same as DrawHistogramSumParam but for a summed resource, with ROLL_PROC_CHAIN passed on
        /// to the data source. The x-axis title is the same text.
        /// </summary>
        public static int DrawHistogramSumResource(string connectionString, string sIdRun, string filename,
            Int64 pID_EVENT_IN, Int64 pID_EVENT_OUT, string pNAME_RESOURCE, string pUNIT_MEASURE, string ROLL_PROC_CHAIN)
        {
            List<double> list_Value = Cl_MODELING.GET_MODELING_LIST_SUM_RESOURCE_FOR_TOKEN(connectionString, sIdRun,
                pID_EVENT_IN, pID_EVENT_OUT, pNAME_RESOURCE, pUNIT_MEASURE, ROLL_PROC_CHAIN);

            int cList = list_Value.Count;

            double[] xR = new double[cList];
            int[] y = new int[10];

            int iCur = -1;
            foreach (double row in list_Value)
            {
                double vXR = (double)row;
                iCur++;
                xR[iCur] = vXR;
            }

            int m = 10; //количество выводимых диапазонов
            int[] mm = new int[m];

            double max_x = xR.Max();
            double min_x = xR.Min();
            double delta = max_x - min_x;

            double delta_min = delta / m;

            for (int i = 0; i < cList; i++)
            {
                if (xR[i] >= min_x && xR[i] < min_x + delta_min) { mm[0]++; }
                if (xR[i] >= min_x + delta_min && xR[i] < min_x + 2 * delta_min) { mm[1]++; }
                if (xR[i] >= min_x + 2 * delta_min && xR[i] < min_x + 3 * delta_min) { mm[2]++; }
                if (xR[i] >= min_x + 3 * delta_min && xR[i] < min_x + 4 * delta_min) { mm[3]++; }
                if (xR[i] >= min_x + 4 * delta_min && xR[i] < min_x + 5 * delta_min) { mm[4]++; }

                if (xR[i] >= min_x + 5 * delta_min && xR[i] < min_x + 6 * delta_min) { mm[5]++; }
                if (xR[i] >= min_x + 6 * delta_min && xR[i] < min_x + 7 * delta_min) { mm[6]++; }
                if (xR[i] >= min_x + 7 * delta_min && xR[i] < min_x + 8 * delta_min) { mm[7]++; }
                if (xR[i] >= min_x + 8 * delta_min && xR[i] < min_x + 9 * delta_min) { mm[8]++; }
                if (xR[i] >= min_x + 9 * delta_min && xR[i] <= min_x + 10 * delta_min) { mm[9]++; }
            }

            for (int i = 0; i < 10; i++)
            {
                double rr = 100.0 * (Convert.ToDouble(mm[i]) / Convert.ToDouble(cList));
                y[i] = Convert.ToInt32(rr);
            }

            double[] x = new double[m];
            for (int j = 0; j < m; j++)
            {
                x[j] = min_x + j * delta_min;
            }

            Chart chart1 = new Chart();

            ((System.ComponentModel.ISupportInitialize)(chart1)).BeginInit();

            ChartArea chartArea1 = new ChartArea();

            Legend legend1 = new Legend();

            Series series1 = new Series();
            chartArea1.Name = "ChartArea1";
            chart1.ChartAreas.Add(chartArea1);
            legend1.Name = "Legend1";
            chart1.Legends.Add(legend1);
            chart1.Location = new System.Drawing.Point(430, 335);
            chart1.Name = "chart1";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = "Вероятность";
            chart1.Series.Add(series1);
            chart1.Size = new System.Drawing.Size(425, 330);
            chart1.TabIndex = 12;
            chart1.Text = "chart1";

            ((System.ComponentModel.ISupportInitialize)(chart1)).EndInit();

            chart1.ChartAreas[0].AxisX.Title = "Значение параметра";
            chart1.ChartAreas[0].AxisX.TitleForeColor = Color.Red;

            chart1.Series[0].Points.DataBindXY(x, y);

            chart1.DataBind();

            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            chart1.SaveImage(filename, ImageFormat.Jpeg);

            return 0;
        }

        /// <summary>
        /// Line chart of a summed parameter. Each item pairs a long key with a double value, and
        /// the key is the x axis. Points are sorted by key before plotting so the line runs left to
        /// right without doubling back.
        /// </summary>
        public static int DrawGrafSumParam(string connectionString, string sIdRun, string filename,
     string pNAME_PARAM, string pUNIT_MEASURE)
        {
            List<Cl_DOUBLE_LONG> list_Value = Cl_MODELING.GET_MODELING_LIST_DATA_SUM_PARAM_FOR_TOKEN(
                connectionString, sIdRun, pNAME_PARAM, pUNIT_MEASURE);

            // OrderBy is a stable sort, so items with the same key keep their source order and are
            // plotted in that order at the same x.
            list_Value = list_Value.OrderBy(x => x.propVol_long).ToList();

            List<int> list_Value_x = new List<int>();
            List<double> list_Value_y = new List<double>();

            int vXR;
            foreach (Cl_DOUBLE_LONG row in list_Value)
            {
                // Convert.ToInt32 throws OverflowException for a key outside the Int32 range.
                vXR = Convert.ToInt32(row.propVol_long);
                list_Value_x.Add(vXR);
                list_Value_y.Add(row.propVol_double);
            }

            Chart chart1 = new Chart();

            chart1.BeginInit();

            ChartArea chartArea1 = new ChartArea();

            Legend legend1 = new Legend();

            Series series1 = new Series();
            // The new chart has no series yet, so this Clear leaves Series empty before the single
            // series is added. Series[0] below therefore always refers to series1.
            chart1.Series.Clear(); 
            chartArea1.Name = "ChartArea1";
            chart1.ChartAreas.Add(chartArea1);
            legend1.Name = "Legend1";
            chart1.Legends.Add(legend1);
            chart1.Location = new System.Drawing.Point(700, 400);
            chart1.Name = "chart1";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = pNAME_PARAM;

            // Line type with 1-pixel green lines and small red square markers, so each data point
            // stays visible on the line.
            series1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line; //Change chart type to line 
            series1.BorderWidth = 1; //Set chart Line width

            series1.Color = System.Drawing.Color.LawnGreen; //Set the color of the graph
            chart1.Series.Add(series1);
            chart1.Size = new System.Drawing.Size(660, 390);
            chart1.TabIndex = 12;
            chart1.Text = "chart1";

            chart1.Series[0].IsValueShownAsLabel = false; //Hide the value on points.
            chart1.Series[0].MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Square; //Set the shape of marker used to indicate data points
            chart1.Series[0].MarkerSize = 3; //Set the size of marker used to indicate data 
            chart1.Series[0].MarkerColor = System.Drawing.Color.Red; //Set the color of marker used to indicate data
            chart1.Series[0].Font = new System.Drawing.Font("Microsoft Sans Serif", 8.0f, System.Drawing.FontStyle.Regular); //Set the font of the number displayed on the line

            // Series styling is set before EndInit; the data is bound afterwards.
            chart1.EndInit();

            // x and y lists are built in the same loop, so they always have the same length and
            // pair up by index.
            chart1.Series[0].Points.DataBindXY(list_Value_x, list_Value_y);

            chart1.DataBind();

            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            // The 660×390 chart is written as JPEG, replacing any earlier file.
            chart1.SaveImage(filename, ImageFormat.Jpeg);

            return 0;
        }

        /// <summary>
        /// Same as DrawGrafSumParam but for a summed resource, with ROLL_PROC_CHAIN passed on to
        /// the data source. The series, and so the legend, is named after the resource.
        /// </summary>
        public static int DrawGrafSumResource(string connectionString, string sIdRun, string filename,
     string pNAME_RESOURCE, string pUNIT_MEASURE, string ROLL_PROC_CHAIN)
        {
            List<Cl_DOUBLE_LONG> list_Value = Cl_MODELING.GET_MODELING_LIST_DATA_SUM_RESOURCE_FOR_TOKEN(
                connectionString, sIdRun, pNAME_RESOURCE, pUNIT_MEASURE, ROLL_PROC_CHAIN);

            list_Value = list_Value.OrderBy(x => x.propVol_long).ToList();

            List<int> list_Value_x = new List<int>();
            List<double> list_Value_y = new List<double>();

            int vXR;
            foreach (Cl_DOUBLE_LONG row in list_Value)
            {
                vXR = Convert.ToInt32(row.propVol_long);
                list_Value_x.Add(vXR);
                list_Value_y.Add(row.propVol_double);
            }

            Chart chart1 = new Chart();

            chart1.BeginInit();

            ChartArea chartArea1 = new ChartArea();

            Legend legend1 = new Legend();


            Series series1 = new Series();
            chart1.Series.Clear();
            chartArea1.Name = "ChartArea1";
            chart1.ChartAreas.Add(chartArea1);
            legend1.Name = "Legend1";
            chart1.Legends.Add(legend1);
            chart1.Location = new System.Drawing.Point(700, 400);
            chart1.Name = "chart1";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = pNAME_RESOURCE;

            series1.ChartType = System.Windows.Forms.DataVisualization.Charting.SeriesChartType.Line; //Change chart type to line 
            series1.BorderWidth = 1; //Set chart Line width

            series1.Color = System.Drawing.Color.LawnGreen; //Set the color of the graph
            chart1.Series.Add(series1);
            chart1.Size = new System.Drawing.Size(660, 390);
            chart1.TabIndex = 12;
            chart1.Text = "chart1";

            chart1.Series[0].IsValueShownAsLabel = false; //Hide the value on points.
            chart1.Series[0].MarkerStyle = System.Windows.Forms.DataVisualization.Charting.MarkerStyle.Square; //Set the shape of marker used to indicate data points
            chart1.Series[0].MarkerSize = 3; //Set the size of marker used to indicate data 
            chart1.Series[0].MarkerColor = System.Drawing.Color.Red; //Set the color of marker used to indicate data
            chart1.Series[0].Font = new System.Drawing.Font("Microsoft Sans Serif", 8.0f, System.Drawing.FontStyle.Regular); //Set the font of the number displayed on the line

            chart1.EndInit();

  
            chart1.Series[0].Points.DataBindXY(list_Value_x, list_Value_y);

            chart1.DataBind();

            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            chart1.SaveImage(filename, ImageFormat.Jpeg);

            return 0;
        }
        /// <summary>
        /// Histogram of a non-summed parameter for one process, operation and object. The list is
        /// copied into an array and binned into ten ranges, and the result is saved as a 384×300
        /// JPEG like the other list-based histograms.
        /// </summary>
        public static int DrawHistogramNonSumParam(string connectionString, string sIdRun, string filename,
            Int64 ID_proc, Int64 ID_operation, Int64 ID_object, string pNAME_PARAM, string pUNIT_MEASURE)
        {
            List<double> list_Value = Cl_MODELING.GET_MODELING_LIST_NONSUM_PARAM(connectionString, sIdRun,ID_proc 
                , ID_operation, ID_object, pNAME_PARAM, pUNIT_MEASURE);

            int cList = list_Value.Count;

            double[] xR = new double[cList];
            int[] y = new int[10];

            int iCur = -1;
            foreach (double row in list_Value)
            {
                double vXR = (double)row;
                iCur++;
                xR[iCur] = vXR;
            }

            int m = 10; //количество выводимых диапазонов
            int[] mm = new int[m];

            double max_x = xR.Max();
            double min_x = xR.Min();
            double delta = max_x - min_x;

            double delta_min = delta / m;

            for (int i = 0; i < cList; i++)
            {
                if (xR[i] >= min_x && xR[i] < min_x + delta_min) { mm[0]++; }
                if (xR[i] >= min_x + delta_min && xR[i] < min_x + 2 * delta_min) { mm[1]++; }
                if (xR[i] >= min_x + 2 * delta_min && xR[i] < min_x + 3 * delta_min) { mm[2]++; }
                if (xR[i] >= min_x + 3 * delta_min && xR[i] < min_x + 4 * delta_min) { mm[3]++; }
                if (xR[i] >= min_x + 4 * delta_min && xR[i] < min_x + 5 * delta_min) { mm[4]++; }

                if (xR[i] >= min_x + 5 * delta_min && xR[i] < min_x + 6 * delta_min) { mm[5]++; }
                if (xR[i] >= min_x + 6 * delta_min && xR[i] < min_x + 7 * delta_min) { mm[6]++; }
                if (xR[i] >= min_x + 7 * delta_min && xR[i] < min_x + 8 * delta_min) { mm[7]++; }
                if (xR[i] >= min_x + 8 * delta_min && xR[i] < min_x + 9 * delta_min) { mm[8]++; }
                if (xR[i] >= min_x + 9 * delta_min && xR[i] <= min_x + 10 * delta_min) { mm[9]++; }
            }

            for (int i = 0; i < 10; i++)
            {
                double rr = 100.0 * (Convert.ToDouble(mm[i]) / Convert.ToDouble(cList));
                y[i] = Convert.ToInt32(rr);
            }

            double[] x = new double[m];
            for (int j = 0; j < m; j++)
            {
                x[j] = min_x + j * delta_min;
            }

            Chart chart1 = new Chart();

            ((System.ComponentModel.ISupportInitialize)(chart1)).BeginInit();

            ChartArea chartArea1 = new ChartArea();

            Legend legend1 = new Legend();

            Series series1 = new Series();
            chartArea1.Name = "ChartArea1";
            chart1.ChartAreas.Add(chartArea1);
            legend1.Name = "Legend1";
            chart1.Legends.Add(legend1);
            chart1.Location = new System.Drawing.Point(423, 266);
            chart1.Name = "chart1";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = "Вероятность";
            chart1.Series.Add(series1);
            chart1.Size = new System.Drawing.Size(384, 300);
            chart1.TabIndex = 12;
            chart1.Text = "chart1";

            ((System.ComponentModel.ISupportInitialize)(chart1)).EndInit();

            chart1.ChartAreas[0].AxisX.Title = "Значение параметра";
            chart1.ChartAreas[0].AxisX.TitleForeColor = Color.Red;

            chart1.Series[0].Points.DataBindXY(x, y);

            chart1.DataBind();

            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            chart1.SaveImage(filename, ImageFormat.Jpeg);

            return 0;
        }

        /// <summary>
        /// Same as DrawHistogramNonSumParam but for a resource; there is no object id argument.
        /// </summary>
        public static int DrawHistogramNonSumResource(string connectionString, string sIdRun, string filename,
Int64 ID_proc, Int64 ID_operation, string pNAME_RESOURCE, string pUNIT_MEASURE)
        {
            List<double> list_Value = Cl_MODELING.GET_MODELING_LIST_NONSUM_RESOURCE(connectionString, sIdRun, ID_proc
                , ID_operation, pNAME_RESOURCE, pUNIT_MEASURE);

            int cList = list_Value.Count;

            double[] xR = new double[cList];
            int[] y = new int[10];

            int iCur = -1;
            foreach (double row in list_Value)
            {
                double vXR = (double)row;
                iCur++;
                xR[iCur] = vXR;
            }

            int m = 10; //количество выводимых диапазонов
            int[] mm = new int[m];

            double max_x = xR.Max();
            double min_x = xR.Min();
            double delta = max_x - min_x;

            double delta_min = delta / m;

            for (int i = 0; i < cList; i++)
            {
                if (xR[i] >= min_x && xR[i] < min_x + delta_min) { mm[0]++; }
                if (xR[i] >= min_x + delta_min && xR[i] < min_x + 2 * delta_min) { mm[1]++; }
                if (xR[i] >= min_x + 2 * delta_min && xR[i] < min_x + 3 * delta_min) { mm[2]++; }
                if (xR[i] >= min_x + 3 * delta_min && xR[i] < min_x + 4 * delta_min) { mm[3]++; }
                if (xR[i] >= min_x + 4 * delta_min && xR[i] < min_x + 5 * delta_min) { mm[4]++; }

                if (xR[i] >= min_x + 5 * delta_min && xR[i] < min_x + 6 * delta_min) { mm[5]++; }
                if (xR[i] >= min_x + 6 * delta_min && xR[i] < min_x + 7 * delta_min) { mm[6]++; }
                if (xR[i] >= min_x + 7 * delta_min && xR[i] < min_x + 8 * delta_min) { mm[7]++; }
                if (xR[i] >= min_x + 8 * delta_min && xR[i] < min_x + 9 * delta_min) { mm[8]++; }
                if (xR[i] >= min_x + 9 * delta_min && xR[i] <= min_x + 10 * delta_min) { mm[9]++; }
            }

            for (int i = 0; i < 10; i++)
            {
                double rr = 100.0 * (Convert.ToDouble(mm[i]) / Convert.ToDouble(cList));
                y[i] = Convert.ToInt32(rr);
            }

            double[] x = new double[m];
            for (int j = 0; j < m; j++)
            {
                x[j] = min_x + j * delta_min;
            }

            Chart chart1 = new Chart();

            ((System.ComponentModel.ISupportInitialize)(chart1)).BeginInit();

            ChartArea chartArea1 = new ChartArea();

            Legend legend1 = new Legend();

            Series series1 = new Series();
            chartArea1.Name = "ChartArea1";
            chart1.ChartAreas.Add(chartArea1);
            legend1.Name = "Legend1";
            chart1.Legends.Add(legend1);
            chart1.Location = new System.Drawing.Point(423, 266);
            chart1.Name = "chart1";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = "Вероятность";
            chart1.Series.Add(series1);
            chart1.Size = new System.Drawing.Size(384, 300);
            chart1.TabIndex = 12;
            chart1.Text = "chart1";

            ((System.ComponentModel.ISupportInitialize)(chart1)).EndInit();

            chart1.ChartAreas[0].AxisX.Title = "Значение параметра";
            chart1.ChartAreas[0].AxisX.TitleForeColor = Color.Red;

            chart1.Series[0].Points.DataBindXY(x, y);

            chart1.DataBind();

            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            chart1.SaveImage(filename, ImageFormat.Jpeg);

            return 0;
        }


        /// <summary>
        /// Shared histogram renderer for the string-based wrappers. It parses '='-separated
        /// numbers, counts them into ten equal ranges and draws a column chart of rounded
        /// percentages. The x axis gets eleven custom labels, one per range edge. Returns 0 when
        /// the file is written; bad input throws instead.
        /// </summary>
        public static int BaseDrawHistogram(string filename, string STRING_VALUE, string pAxisX_Title)
        {
            string vSTRING_VALUE = STRING_VALUE;

            // The input is copied first, so trimming the trailing '=' leaves the caller's string
            // untouched. Example: "3=8=" gives the two values 3 and 8.
            vSTRING_VALUE = vSTRING_VALUE.TrimEnd('=');
            string[] mass = vSTRING_VALUE.Split('=');
            int n = mass.Length;

            double[] xR = new double[n];
            int[] y = new int[10];

            for (int i = 0; i < n; i++)
            {
                xR[i] = Convert.ToDouble(mass[i]);
            }

            int m = 10; //количество выводимых диапазонов
            int[] mm = new int[m];

            // With a single value, max equals min, delta_min is 0, and all of it goes to the last
            // range as 100%.
            double max_x = xR.Max();
            double min_x = xR.Min();
            double delta = max_x - min_x;

            double delta_min = delta / m;

            // Same half-open binning as the other histograms, with the last range closed so the
            // maximum is counted.
            for (int i = 0; i < n; i++)
            {
                if (xR[i] >= min_x && xR[i] < min_x + delta_min) { mm[0]++; }
                if (xR[i] >= min_x + delta_min && xR[i] < min_x + 2 * delta_min) { mm[1]++; }
                if (xR[i] >= min_x + 2 * delta_min && xR[i] < min_x + 3 * delta_min) { mm[2]++; }
                if (xR[i] >= min_x + 3 * delta_min && xR[i] < min_x + 4 * delta_min) { mm[3]++; }
                if (xR[i] >= min_x + 4 * delta_min && xR[i] < min_x + 5 * delta_min) { mm[4]++; }

                if (xR[i] >= min_x + 5 * delta_min && xR[i] < min_x + 6 * delta_min) { mm[5]++; }
                if (xR[i] >= min_x + 6 * delta_min && xR[i] < min_x + 7 * delta_min) { mm[6]++; }
                if (xR[i] >= min_x + 7 * delta_min && xR[i] < min_x + 8 * delta_min) { mm[7]++; }
                if (xR[i] >= min_x + 8 * delta_min && xR[i] < min_x + 9 * delta_min) { mm[8]++; }
                if (xR[i] >= min_x + 9 * delta_min && xR[i] <= min_x + 10 * delta_min) { mm[9]++; }
            }

            for (int i = 0; i < 10; i++)
            {
                // Example: 3 values split 2 and 1 give 66.67 and 33.33, which round to 67 and 33.
                double rr = 100.0 * (Convert.ToDouble(mm[i]) / Convert.ToDouble(n));
                y[i] = Convert.ToInt32(rr);
            }

            Chart chart1 = new Chart();

            ((System.ComponentModel.ISupportInitialize)(chart1)).BeginInit();

            ChartArea chartArea1 = new ChartArea();

            Legend legend1 = new Legend();

            Series series1 = new Series();
            chartArea1.Name = "ChartArea1";
            chart1.ChartAreas.Add(chartArea1);
            legend1.Name = "Legend1";
            chart1.Legends.Add(legend1);
            chart1.Location = new System.Drawing.Point(423, 266);
            chart1.Name = "chart1";
            series1.ChartArea = "ChartArea1";
            series1.Legend = "Legend1";
            series1.Name = "Вероятность в %";
            // Each percentage becomes one column.
            series1.ChartType = SeriesChartType.Column;
            chart1.Series.Add(series1);
            chart1.Size = new System.Drawing.Size(444, 500);
            chart1.Text = "chart1";

            ((System.ComponentModel.ISupportInitialize)(chart1)).EndInit();

            chart1.ChartAreas[0].AxisX.Title = pAxisX_Title;
            chart1.ChartAreas[0].AxisX.TitleForeColor = Color.Red;
            // Edge labels are turned vertical so long numbers in neighbouring labels do not
            // overlap.
            chart1.ChartAreas[0].AxisX.LabelStyle.Angle = -90;

            chart1.ChartAreas[0].AxisX.MajorGrid.Enabled = true;
            chart1.ChartAreas[0].AxisY.MajorGrid.Enabled = true;

            // Label i covers axis positions i to i+1, so its text is centred at i + 0.5. i_CI and
            // i_Lab_P both go up by one each pass to keep each label one unit wide.
            double i_CI = 0;
            int i_Lab_P = 1;
            double[] xNew = new double[m];
            for (int i = 0; i < m; i++)
            {
                // Columns are added with AddY only, so the chart places them by index order, and
                // the custom labels give the x text.
                chart1.Series[0].Points.AddY(y[i]);

                xNew[i] = min_x + Convert.ToDouble(i) * delta_min;
                // The "##" format rounds to a whole number and prints nothing for zero. Example:
                // 12.6 prints as "13", but a range edge of 0 gets an empty label.
                string formattedValue = xNew[i].ToString("##");
                CustomLabel label = new CustomLabel(i_CI, i_Lab_P, formattedValue, 0, LabelMarkStyle.None);
                chart1.ChartAreas[0].AxisX.CustomLabels.Add(label);

                i_CI = i_CI + 1;
                i_Lab_P = i_Lab_P + 1;
            }

            // An eleventh label for the right end, min_x + 10·delta_min, so both ends of the last
            // column are labelled.
            double endValue = min_x + Convert.ToDouble(10) * delta_min;
            string formattedValueEnd = endValue.ToString("##");
            CustomLabel labelEnd = new CustomLabel(i_CI, i_Lab_P, formattedValueEnd, 0, LabelMarkStyle.None);
            chart1.ChartAreas[0].AxisX.CustomLabels.Add(labelEnd);

            // A 0.5 interval sets the spacing of axis marks and grid lines at half-unit steps.
            chart1.ChartAreas[0].AxisX.Interval = 0.5;

            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
            // Writes a 444×500 JPEG, after deleting any earlier file with the same name.
            chart1.SaveImage(filename, ImageFormat.Jpeg);

            return 0;
        } 

    }
}
