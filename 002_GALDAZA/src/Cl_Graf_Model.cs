/*
 * Draws a left-to-right process diagram with GDI+: a column of input events, arrows into a queue,
 * an arrow to a rounded process box labelled with the process name, and an arrow to one output
 * event. Both drawing methods use the same layout. They differ only in where the input events come
 * from and which shape each event gets. One figure object is reused for every shape, so its size,
 * text and position are set again before each draw call. Every position comes from the static
 * BASE_POINT, which each drawing call moves to the right and never resets.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Collections.Generic;

using System.Drawing;

namespace GaldaZa
{
    public class Cl_Graf_Model
    {
        /// <summary>
        /// Static, so every instance and every call share it, and the instance setter below writes
        /// this shared value. Each drawing call adds 418 to X (20 + 90 + 130 + 178) and leaves Y
        /// unchanged. A second call made without setting the point again is drawn 418 pixels
        /// further right.
        /// </summary>
        protected static Point BASE_POINT;
        /// <summary>
        /// Write-only: callers set the start point before drawing and cannot read back how far a
        /// call has moved it.
        /// </summary>
        public Point propBASE_POINT
        {
            set { BASE_POINT = value; }
        }

        /// <summary>
        /// Gets the input events from Cl_FORMATION_LIST.ReadRollBO_TYPE_4_5 with the given id and
        /// connection string and draws each one with DrawEvent4. Trace with BASE_POINT at (0,100):
        /// the events go at (20,80), (20,180) and so on, the queue at (110,75), the process box at
        /// (240,60) and the output event at (418,80).
        /// </summary>
        public static void DrawGrafModel(Graphics g, string connectionString, string sId_BP, string sNAME_PROC
            , string sNAME_POST)
        {
            // If the list is empty, no input events or their arrows are drawn, but the queue, the
            // process box and the output event still are.
            List<Cl_RowNameIdKod> ListInEvents = Cl_FORMATION_LIST.ReadRollBO_TYPE_4_5(sId_BP, connectionString);

            //Перо - чтобы можно было назначать цвет и толщину
            // для отрисовки линии.
            Pen p = new Pen(Color.Black, 2);

            // класс с описанием графических объектов
            Cl_DRAW_FIGURE_MODEL cl_DRAW_FIGURE_MODEL = new Cl_DRAW_FIGURE_MODEL();

            // благодаря Graphics outline вывод графики осуществляется в таблицу на Форме 
            cl_DRAW_FIGURE_MODEL.propGRAFICS = g;

            //на основе Pen p заполняются поля класса-описателя графики cl_DRAW_FIGURE_MODEL
            cl_DRAW_FIGURE_MODEL.propPEN = p;

            // Смещение связано с закраской области мусором.
            BASE_POINT.X += 20;

            // для рисования End-события - шарик
            int xEventEndF = 50;
            int yEventEndF = 100;

            int x_eventE = BASE_POINT.X;
            // Event shapes are 40 by 40, so y - 20 centres the first event on the base line.
            int y_eventE = BASE_POINT.Y - 20;

            //_____________________________________________________
            // для рисования стрелки со входного события
            int x_arrow = x_eventE + 40;
            int y_arrow = BASE_POINT.Y;

            // Arrows start at the event's right edge (x + 40) and run 50 pixels further, which is
            // where the queue's left edge will be.
            int x_eventTox = x_eventE + 40 + xEventEndF;
            int y_eventTox = BASE_POINT.Y;
            //_____________________________________________________
            foreach (Cl_RowNameIdKod rowNameIdKod in ListInEvents)
            {
                string sNameInEventAssembly = rowNameIdKod.propNameObj;

                cl_DRAW_FIGURE_MODEL.prop_widthF = 40;
                cl_DRAW_FIGURE_MODEL.prop_heightF = 40;
                cl_DRAW_FIGURE_MODEL.propTEXT = sNameInEventAssembly;

                // x_eventE never changes inside the loop, so all input events share one column.
                cl_DRAW_FIGURE_MODEL.prop_xF = x_eventE;
                cl_DRAW_FIGURE_MODEL.prop_yF = y_eventE;
                cl_DRAW_FIGURE_MODEL.DrawEvent4();

                // The start point moves down with each event, but the end point stays fixed on the
                // base line, so the arrows from all events meet at one point on the queue.
                Point p0 = new Point(x_arrow, y_arrow);
                Point p1 = new Point(x_eventTox, y_eventTox);
                Cl_DRAW_GRAF.DrawArrow(g, p0, p1);

                // Events are stacked 100 pixels apart, so the length of the list sets the height
                // of the column.
                y_eventE += yEventEndF;

                y_arrow += yEventEndF;
            }

            // __________ Очередь____________________________
            BASE_POINT.X += 40 + xEventEndF;
            // X has now moved 90 past the first event's x, which equals x_eventTox, so the queue's
            // left edge is where the input arrows end. y - 25 centres the 50-high box on the base
            // line.
            cl_DRAW_FIGURE_MODEL.prop_widthF = 80;
            cl_DRAW_FIGURE_MODEL.prop_heightF = 50;
            cl_DRAW_FIGURE_MODEL.propTEXT = "Очередь";

            cl_DRAW_FIGURE_MODEL.prop_xF = BASE_POINT.X;
            cl_DRAW_FIGURE_MODEL.prop_yF = BASE_POINT.Y - 25;
            cl_DRAW_FIGURE_MODEL.DrawQueue();
            // ____________________________________________

            x_arrow = x_eventTox + 80;
            //_____________________________________________

            BASE_POINT.X += 80 + xEventEndF;
            // This arrow runs from the queue's right edge (queue x + 80) across the 50-pixel gap
            // to the process box, whose left edge is the new X.
            x_eventTox = BASE_POINT.X;
            {
                Point p0 = new Point(x_arrow, BASE_POINT.Y);

                Point p1 = new Point(x_eventTox, BASE_POINT.Y);
                Cl_DRAW_GRAF.DrawArrow(g, p0, p1);

                // __________ Процесс____________________________
                cl_DRAW_FIGURE_MODEL.prop_widthF = 128;
                cl_DRAW_FIGURE_MODEL.prop_heightF = 80;
                cl_DRAW_FIGURE_MODEL.prop_radiusF = 8;
                cl_DRAW_FIGURE_MODEL.propTEXT = sNAME_PROC;

                cl_DRAW_FIGURE_MODEL.prop_xF = BASE_POINT.X;
                // y - 40 centres the 80-high box on the base line, so each connecting arrow meets
                // the middle of its shape.
                cl_DRAW_FIGURE_MODEL.prop_yF = BASE_POINT.Y - 40;
                cl_DRAW_FIGURE_MODEL.DrawRoundRect();

                //_____________________________________________
                x_arrow = x_eventTox + 128;
                //_____________________________________________

                BASE_POINT.X += 128 + xEventEndF;
                // The process box's right edge is x + 128. After the 50-pixel gap, the new X is
                // the output event's left edge, and it stays in BASE_POINT after the call returns.
                x_eventTox = BASE_POINT.X;
                {
                    Point p00 = new Point(x_arrow, BASE_POINT.Y);
                    Point p11 = new Point(x_eventTox, BASE_POINT.Y);
                    Cl_DRAW_GRAF.DrawArrow(g, p00, p11);
                    
                    // отрисовка End-события
                    cl_DRAW_FIGURE_MODEL.prop_widthF = 40;
                    cl_DRAW_FIGURE_MODEL.prop_heightF = 40;
                    cl_DRAW_FIGURE_MODEL.propTEXT = "Выходное событие1";

                    cl_DRAW_FIGURE_MODEL.prop_xF = BASE_POINT.X;
                    cl_DRAW_FIGURE_MODEL.prop_yF = BASE_POINT.Y - 20;
                    cl_DRAW_FIGURE_MODEL.DrawEvent6();

                    cl_DRAW_FIGURE_MODEL = null;
                }
            }
        }

        /// <summary>
        /// Uses the same layout and offsets as DrawGrafModel, but takes the input events from the
        /// caller instead of a connection string. An event with code 5 is drawn with DrawEvent5,
        /// and any other code is drawn with DrawEvent4.
        /// </summary>
        public static void DrawGrafModelByNet(Graphics g,
            List<Cl_RowNameIdKod> ListInputEvent, string sNAME_PROC
            , string sNAME_POST)
        {
            Pen p = new Pen(Color.Black, 2);
            Cl_DRAW_FIGURE_MODEL cl_DRAW_FIGURE_MODEL = new Cl_DRAW_FIGURE_MODEL();
            cl_DRAW_FIGURE_MODEL.propGRAFICS = g;
            cl_DRAW_FIGURE_MODEL.propPEN = p;

            // Смещение связано с закраской области мусором.
            BASE_POINT.X += 20;

            // для рисования End-события - шарик
            int xEventEndF = 50;
            int yEventEndF = 100;

            int x_eventE = BASE_POINT.X;
            int y_eventE = BASE_POINT.Y - 20;

            //_____________________________________________________
            // для рисования стрелки со входного события
            int x_arrow = x_eventE + 40;
            int y_arrow = BASE_POINT.Y;

            int x_eventTox = x_eventE + 40 + xEventEndF;
            int y_eventTox = BASE_POINT.Y;
            //_____________________________________________________
            foreach (Cl_RowNameIdKod rowNameIdKod in ListInputEvent)
            {
                string sNameInEventAssembly = rowNameIdKod.propNameObj;
                // The code only chooses the event shape; position, size and arrow are the same for
                // every code.
                int nKodInEventAssembly = rowNameIdKod.propKodObj;

                cl_DRAW_FIGURE_MODEL.prop_widthF = 40;
                cl_DRAW_FIGURE_MODEL.prop_heightF = 40;
                cl_DRAW_FIGURE_MODEL.propTEXT = sNameInEventAssembly;

                cl_DRAW_FIGURE_MODEL.prop_xF = x_eventE;
                cl_DRAW_FIGURE_MODEL.prop_yF = y_eventE;
                
                //Внутреннее событие входа для новой сборки
                if (nKodInEventAssembly == 5)
                    cl_DRAW_FIGURE_MODEL.DrawEvent5();
                // Внутренне событие выхода после сборки (выпуск компонента родителя)
                else cl_DRAW_FIGURE_MODEL.DrawEvent4();

                Point p0 = new Point(x_arrow, y_arrow);
                Point p1 = new Point(x_eventTox, y_eventTox);
                Cl_DRAW_GRAF.DrawArrow(g, p0, p1);

                y_eventE += yEventEndF;

                y_arrow += yEventEndF;
            }

            // __________ Очередь____________________________
            BASE_POINT.X += 40 + xEventEndF;
            cl_DRAW_FIGURE_MODEL.prop_widthF = 80;
            cl_DRAW_FIGURE_MODEL.prop_heightF = 50;
            cl_DRAW_FIGURE_MODEL.propTEXT = "Очередь";

            cl_DRAW_FIGURE_MODEL.prop_xF = BASE_POINT.X;
            cl_DRAW_FIGURE_MODEL.prop_yF = BASE_POINT.Y - 25;
            // The queue is drawn once however many input events there are, and all of their arrows
            // end at its left edge.
            cl_DRAW_FIGURE_MODEL.DrawQueue();
            // ____________________________________________

            x_arrow = x_eventTox + 80;
            //_____________________________________________

            BASE_POINT.X += 80 + xEventEndF;
            x_eventTox = BASE_POINT.X;
            {
                Point p0 = new Point(x_arrow, BASE_POINT.Y);

                Point p1 = new Point(x_eventTox, BASE_POINT.Y);
                Cl_DRAW_GRAF.DrawArrow(g, p0, p1);

                // __________ Процесс____________________________
                cl_DRAW_FIGURE_MODEL.prop_widthF = 128;
                cl_DRAW_FIGURE_MODEL.prop_heightF = 80;
                cl_DRAW_FIGURE_MODEL.prop_radiusF = 8;
                cl_DRAW_FIGURE_MODEL.propTEXT = sNAME_PROC;

                cl_DRAW_FIGURE_MODEL.prop_xF = BASE_POINT.X; 
                cl_DRAW_FIGURE_MODEL.prop_yF = BASE_POINT.Y - 40; 
                cl_DRAW_FIGURE_MODEL.DrawRoundRect();

                //_____________________________________________
                x_arrow = x_eventTox + 128;
                //_____________________________________________

                BASE_POINT.X += 128 + xEventEndF;
                // As in DrawGrafModel, the output event lands 418 pixels to the right of the
                // starting BASE_POINT.X, and the static point keeps that position for the next
                // call.
                x_eventTox = BASE_POINT.X;
                {
                    Point p00 = new Point(x_arrow, BASE_POINT.Y);
                    Point p11 = new Point(x_eventTox, BASE_POINT.Y);
                    Cl_DRAW_GRAF.DrawArrow(g, p00, p11);

                    // отрисовка End-события
                    cl_DRAW_FIGURE_MODEL.prop_widthF = 40;
                    cl_DRAW_FIGURE_MODEL.prop_heightF = 40;
                    cl_DRAW_FIGURE_MODEL.propTEXT = "Выходное событие1";

                    cl_DRAW_FIGURE_MODEL.prop_xF = BASE_POINT.X;
                    cl_DRAW_FIGURE_MODEL.prop_yF = BASE_POINT.Y - 20;
                    cl_DRAW_FIGURE_MODEL.DrawEvent6();

                    cl_DRAW_FIGURE_MODEL = null;
                }
            }
        }
        /// <summary>
        /// Does nothing. Positioning is set through propBASE_POINT, which writes the static point
        /// that the static drawing methods read.
        /// </summary>
        public Cl_Graf_Model() { }
    }
}
