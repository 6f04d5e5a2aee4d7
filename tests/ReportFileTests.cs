using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using GaldaZa;
using Xunit;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using static Tests.Make;

namespace Tests
{
    // GaldaZa pictures (Cl_DRAW_GRAF, Cl_DRAW_FIGURE, Cl_DRAW_FIGURE_MODEL, Cl_Graf_Model), log and description files and
    // the Word templates of the reports (Cl_REPORT). Each file a job writes is opened and checked.
    // Under Mono a '\' of a path that the code builds is a character of a file name, not a folder: such a file lands in
    // the folder before it under that whole name ("<site>App_Work_Folder\pic_1_2.png").
    public class ReportFileTests
    {
        private static readonly string Cs = Db.ConnectionString;

        // a site's root folder with the report templates that ship in 002_GALDAZA; it is the working folder of the test
        // while it runs (App settings DirPatterns and FolderTemplate name folders from there), as a host's site root is
        private static string EnterSite(out string cwd)
        {
            // The path ends in a separator so that site + folder and site + file name form paths
            // without Path.Combine.
            string site = Path.Combine(Path.GetTempPath(), "galdaza_report_" + NewId()) + Path.DirectorySeparatorChar;
            foreach (string folder in new[] { "ReportPatterns", "ReportModeling", "ManualPatterns" })
            {
                Directory.CreateDirectory(site + folder);
                foreach (string file in Directory.GetFiles(Shipped(folder)))
                {
                    File.Copy(file, Path.Combine(site, folder, Path.GetFileName(file)));
                    // the .docx as Mono opens pDirRootSite + folder + "\" + name: one file name in the site's folder
                    if (file.EndsWith(".docx"))
                        File.Copy(file, site + folder + "\\" + Path.GetFileName(file));
                }
            }
            cwd = Directory.GetCurrentDirectory();
            // The site becomes the working folder because the App settings name template folders
            // relative to it. GetPuthTemplate's "ReportPatterns/..." only resolves from here.
            Directory.SetCurrentDirectory(site);
            return site;
        }

        private static void LeaveSite(string site, string cwd)
        {
            // The old working folder is restored before the site is deleted, so the process never
            // runs on in a folder that no longer exists.
            Directory.SetCurrentDirectory(cwd);
            Directory.Delete(site, true);
        }

        // a drawn pixel at x, y or next to it (not the white or clear ground): lines are anti-aliased, a thin one
        // half covers two rows of pixels
        private static bool Dark(Bitmap b, int x, int y)
        {
            // A 3 x 3 neighbourhood is checked, so x and y must lie at least 1 px inside the
            // bitmap, or GetPixel throws.
            for (int i = x - 1; i <= x + 1; i++)
                for (int j = y - 1; j <= y + 1; j++)
                {
                    Color c = b.GetPixel(i, j);
                    // A > 60 counts partly covered anti-aliased pixels on a clear ground. R < 200
                    // rules out the white ground.
                    if (c.A > 60 && c.R < 200) return true;
                }
            return false;
        }

        private static Bitmap WhiteBitmap(int width, int height, out Graphics g)
        {
            var b = new Bitmap(width, height);
            g = Graphics.FromImage(b);
            g.Clear(Color.White);
            return b;
        }

        [Fact]
        public void ProcedureDiagramIsDrawnToPng()
        {
            long post = NewPost("Оператор"), process = NewProc("Приём заявки", post);
            long start = AddBo(process, 4, "Заявка", 20, 100), work = AddBo(process, 1, "Проверка", 150, 80),
                 check = AddBo(process, 2, "Полная?", 350, 80), end = AddBo(process, 6, "Готово", 550, 250);
            Connect(process, start, work);
            Connect(process, work, check);
            Connect(process, check, end, 5);
            string site = Path.Combine(Path.GetTempPath(), "galdaza_pic_" + process) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(site);
            try
            {
                string png = Cl_DRAW_GRAF.DrawGrafProc(Cs, process.ToString(), post.ToString(), site);
                // The returned path keeps a '\' before the file name, even under Mono.
                Assert.Equal(site + "App_Work_Folder\\pic_" + process + "_" + post + ".png", png);
                using (var b = new Bitmap(png))
                {
                    // The picture is always 1000 x 1000, whatever the diagram's extent.
                    Assert.Equal(new Size(1000, 1000), b.Size);
                    // The operation box is 128 x 80. Its top edge's middle is at 150 + 64.
                    Assert.True(Dark(b, 150 + 64, 80));      // the operation's top edge
                    // The diamond's left corner is at (350, 120) and its top at (414, 80). The
                    // midpoint of the side between them is (382, 100).
                    Assert.True(Dark(b, 350 + 32, 80 + 20)); // the decision's upper left side
                    Assert.True(Dark(b, 120, 120));          // arrow of kind 1: event -> operation
                    // The vertical leg below the diamond's bottom corner (414, 160), then the
                    // horizontal leg 20 px below the end event's top.
                    Assert.True(Dark(b, 350 + 64, 220));     // arrow of kind 5: down from the decision, then right
                    Assert.True(Dark(b, 500, 250 + 20));
                    // The picture is not cleared, so an untouched pixel stays fully transparent.
                    Assert.Equal(0, b.GetPixel(900, 900).A); // nothing drawn there
                }
            }
            finally
            {
                Directory.Delete(site, true);
            }
        }

        [Fact]
        public void DrawingPrimitivesAndDemoPicture()
        {
            string dir = Path.Combine(Path.GetTempPath(), "galdaza_demo_" + NewId());
            Directory.CreateDirectory(dir);
            try
            {
                // selected_path + "\picture1.png": under Mono a file of that name beside the folder
                Cl_DRAW_GRAF.InsertDraw(dir);
                using (var b = new Bitmap(dir + "\\picture1.png"))
                {
                    // The demo picture has a fixed size of 591 x 886.
                    Assert.Equal(new Size(591, 886), b.Size);
                    Assert.True(Dark(b, 120, 30));  // the box of "Начальник архива"
                    Assert.True(Dark(b, 90, 250));  // the rounded box's top edge
                    // The rounded box is outlined, not filled.
                    Assert.False(Dark(b, 95, 320)); // inside it
                }
            }
            finally
            {
                // Under Mono this file lies beside the folder, not in it, so deleting the folder
                // alone would leave it behind. On Windows it lies inside and is simply deleted
                // first.
                File.Delete(dir + "\\picture1.png");
                Directory.Delete(dir, true);
            }

            Graphics g;
            using (Bitmap b = WhiteBitmap(200, 200, out g))
            {
                Cl_DRAW_GRAF.DrawRoundRect(g, Pens.Black, 10, 10, 80, 60, 10);
                Cl_DRAW_GRAF.DrawArrow(g, new Point(100, 20), new Point(190, 20));
                Cl_DRAW_GRAF.DrawArrow7(g, 100, 100, 100, 150, 190, 150);
                Cl_DRAW_GRAF.DrawArrow13(g, 10, 100, 50, 100, 50, 190, 90, 190);
                // g comes out of WhiteBitmap, so it is disposed here; the using disposes only the
                // bitmap. All drawing is ended before pixels are read.
                g.Dispose();
                Assert.True(Dark(b, 40, 10));
                Assert.True(Dark(b, 150, 20));
                // DrawArrow7 runs from (100,100) down to (100,150), then right to (190,150).
                Assert.True(Dark(b, 100, 125) && Dark(b, 150, 150));
                // DrawArrow13 runs through (10,100), (50,100), (50,190) and (90,190); one point is
                // checked on each leg.
                Assert.True(Dark(b, 30, 100) && Dark(b, 50, 150) && Dark(b, 70, 190));
                // This point is off every path drawn above.
                Assert.False(Dark(b, 150, 100));
            }
        }

        [Fact]
        public void DiagramFiguresAreDrawnWithCaptions()
        {
            Graphics g;
            using (Bitmap b = WhiteBitmap(500, 200, out g))
            {
                var figure = new Cl_DRAW_FIGURE { propGRAFICS = g, propPEN = new Pen(Color.Black, 2), propTEXT = "Полная?",
                    prop_xF = 10, prop_yF = 10, prop_widthF = 128, prop_heightF = 80 };
                figure.DrawIfProcY();
                figure.prop_xF = 200; figure.prop_widthF = 40; figure.prop_heightF = 40; figure.propTEXT = "Отказ";
                figure.DrawEvent7();
                var model = new Cl_DRAW_FIGURE_MODEL { propGRAFICS = g, propPEN = new Pen(Color.Black, 2), propTEXT = "Очередь",
                    prop_xF = 300, prop_yF = 10, prop_widthF = 80, prop_heightF = 50 };
                model.DrawQueue();
                g.Dispose();

                // The diamond fills the 128 x 80 box at (10,10). The midpoint of its upper left
                // side is (42, 30).
                Assert.True(Dark(b, 10 + 32, 10 + 20));  // the diamond's upper left side
                // This is the box's corner, which lies outside the diamond.
                Assert.False(Dark(b, 20, 20));           // outside it
                // The event is 40 wide at x 200, so its middle is x 220. The outer ring's top is
                // at y 10 and the inner ring's is 6 px lower.
                Assert.True(Dark(b, 220, 10) && Dark(b, 220, 16)); // both rings of the event
                // The queue's cells stand 16 px apart inside its 80 px width.
                Assert.True(Dark(b, 316, 35) && Dark(b, 332, 35)); // the cells of the queue
                // the captions: the diamond's "Да" right of it, the event's name under it
                Assert.Contains(Enumerable.Range(140, 25), x => Enumerable.Range(35, 12).Any(y => Dark(b, x, y)));
                // The event ends at y 50, so its name is searched below it, across a span around
                // its middle.
                Assert.Contains(Enumerable.Range(170, 110), x => Enumerable.Range(60, 30).Any(y => Dark(b, x, y)));
            }
        }

        [Fact]
        public void ProcessModelPictureIsDrawnFromInputEvents()
        {
            long post = NewPost("Оператор"), process = NewProc("Сборка", post);
            AddBo(process, 4, "Деталь А");
            AddBo(process, 5, "Деталь Б");
            AddBo(process, 1, "Сборка узла");
            Graphics g;
            using (Bitmap b = WhiteBitmap(700, 300, out g))
            {
                // the picture starts at the base point; each call moves it on
                new Cl_Graf_Model { propBASE_POINT = new Point(0, 100) };
                Cl_Graf_Model.DrawGrafModel(g, Cs, process.ToString(), "Сборка узла", "Оператор");
                g.Dispose();
                // The base point (0, 100) puts the first input event's ring around y 80 and the
                // second's 100 px lower. No third event exists.
                Assert.True(Dark(b, 40, 80) && Dark(b, 40, 180)); // the two input events, one under the other
                Assert.False(Dark(b, 40, 280));
                Assert.True(Dark(b, 85, 100) && Dark(b, 85, 150)); // their arrows, both into the queue
                Assert.True(Dark(b, 126, 100));                   // the queue
                Assert.True(Dark(b, 300, 60));                    // the process
                Assert.True(Dark(b, 438, 80));                    // the output event
            }

            // the same picture from a list: an event of kind 5 has an inner ring
            using (Bitmap b = WhiteBitmap(700, 300, out g))
            {
                // The base point is set again because the first DrawGrafModel call moved it on.
                // Without this, the second picture would start where the first one ended.
                new Cl_Graf_Model { propBASE_POINT = new Point(0, 100) };
                Cl_Graf_Model.DrawGrafModelByNet(g, new List<Cl_RowNameIdKod> {
                    new Cl_RowNameIdKod { propNameObj = "Внутреннее", propIdObj = 1, propKodObj = 5 },
                    new Cl_RowNameIdKod { propNameObj = "Внешнее", propIdObj = 2, propKodObj = 4 } }, "Сборка", "Оператор");
                g.Dispose();
                // The first item is kind 5, and its inner ring is hit 6 px inside the outer one.
                Assert.True(Dark(b, 40, 86));
                // The second item is kind 4 and has only its outer ring.
                Assert.False(Dark(b, 40, 186));
                Assert.True(Dark(b, 40, 180));
            }
        }

        // a histogram of a run (JPEG) of the given size: its columns, left to right, stand in the places of the given bins
        // (of ten, equally wide) and are as high as the given percentages; the axis' title in red under them
        private static void AssertHistogram(string jpg, Size size, int[] bins, int[] percents)
        {
            using (var b = new Bitmap(jpg))
            {
                Assert.Equal(size, b.Size);
                Assert.Equal(ImageFormat.Jpeg.Guid, b.RawFormat.Guid);
                int w = size.Width, h = size.Height;
                // Columns are told apart by blue exceeding red by more than 60. The title is told
                // apart by red exceeding both other channels by more than 80.
                Func<int, int, bool> column = (x, y) => { Color c = b.GetPixel(x, y); return c.B > c.R + 60; };
                Func<int, int, bool> red = (x, y) => { Color c = b.GetPixel(x, y); return c.R > c.G + 80 && c.R > c.B + 80; };
                // the columns' foot: the lowest row that they fill; along it, left to right, their middles and heights
                int foot = Enumerable.Range(0, h).Last(y => Enumerable.Range(0, w).Any(x => column(x, y))) - 2;
                var middles = new List<int>();
                var heights = new List<int>();
                for (int x = 0; x < w; x++)
                {
                    if (!column(x, foot)) continue;
                    int end = x;
                    while (end < w - 1 && column(end + 1, foot)) end++;
                    // The height is measured up the column's middle, away from its blurred sides.
                    int middle = (x + end) / 2, top = foot;
                    while (top > 0 && column(middle, top - 1)) top--;
                    middles.Add(middle);
                    heights.Add(foot - top);
                    // The whole column is skipped, so each column is counted once.
                    x = end;
                }
                // An empty bin draws no column, so bins lists only the spans that hold values.
                Assert.Equal(bins.Length, heights.Count);
                // a column of 100 % reaches the top of the y axis (the longest dark line from top to bottom)
                if (percents[0] == 100)
                {
                    // The y axis is taken as the pixel column with the most black pixels. Its
                    // first black pixel from the top is the axis' top, and it is compared within
                    // ±3 px.
                    int axis = Enumerable.Range(0, w).OrderByDescending(x => Enumerable.Range(0, h).Count(y => Black(b, x, y))).First();
                    int axisTop = Enumerable.Range(0, h).First(y => Black(b, axis, y));
                    Assert.InRange(foot - heights[0], axisTop - 3, axisTop + 3);
                }
                for (int i = 1; i < bins.Length; i++)
                {
                    // Each height per percent must be within 10 % of the first column's. For
                    // example, 12 % against 25 % gives a column about 0.48 as high. percents[0]
                    // must not be zero.
                    Assert.InRange(heights[i] / (double)percents[i], heights[0] / (double)percents[0] * 0.9, heights[0] / (double)percents[0] * 1.1);
                    // The relative place of the column among the bins. For bins {0, 5, 9}, bin 5
                    // sits at 5/9 ≈ 0.56 of the way from the first middle to the last, within
                    // ±0.03. With a single bin this loop does not run, so there is no division by
                    // zero.
                    double place = (bins[i] - bins[0]) / (double)(bins.Last() - bins[0]);
                    Assert.InRange((middles[i] - middles[0]) / (double)(middles.Last() - middles[0]), place - 0.03, place + 0.03);
                }
                // The red axis title must appear somewhere at or below the columns' foot.
                Assert.Contains(Enumerable.Range(foot, h - foot), y => Enumerable.Range(0, w).Any(x => red(x, y)));
            }
        }

        private static bool Black(Bitmap b, int x, int y)
        {
            Color c = b.GetPixel(x, y);
            // The threshold is 110 rather than 0, because JPEG compression lightens black lines.
            return c.R < 110 && c.G < 110 && c.B < 110;
        }

        // a line chart of a run (JPEG, 660 x 390) from its first value at the left to its last at the right: red markers
        // at both ends, as high over the x axis (the longest dark row) as their values, and the green line straight between
        private static void AssertLine(string jpg, double first, double last)
        {
            using (var b = new Bitmap(jpg))
            {
                Assert.Equal(new Size(660, 390), b.Size);
                Assert.Equal(ImageFormat.Jpeg.Guid, b.RawFormat.Guid);
                var red = new List<Point>();
                for (int x = 0; x < 660; x++)
                    for (int y = 0; y < 390; y++)
                    {
                        Color c = b.GetPixel(x, y);
                        if (c.R > c.G + 80 && c.R > c.B + 80) red.Add(new Point(x, y));
                    }
                int left = red.Min(p => p.X), right = red.Max(p => p.X);
                // Only the two end markers may be red. Every red pixel lies within 4 px of the
                // leftmost or rightmost red pixel.
                Assert.All(red, p => Assert.True(p.X <= left + 4 || p.X >= right - 4));
                double yLeft = red.Where(p => p.X <= left + 4).Average(p => p.Y), yRight = red.Where(p => p.X >= right - 4).Average(p => p.Y);
                int foot = Enumerable.Range(0, 390).OrderByDescending(y => Enumerable.Range(0, 660).Count(x => Black(b, x, y))).First();
                // Heights over the x axis scale with the values. For first 5 and last 8, (foot -
                // yLeft)/(foot - yRight) must be 0.625 within ±5 %.
                Assert.InRange((foot - yLeft) / (foot - yRight), first / last * 0.95, first / last * 1.05);
                int middle = (left + right) / 2;
                // On a straight line, the green pixels at the middle column average halfway
                // between the two markers, within 2 px.
                double green = Enumerable.Range(0, 390).Where(y => { Color c = b.GetPixel(middle, y); return c.G > c.R + 20 && c.G > c.B + 60; }).Average();
                Assert.InRange(green, (yLeft + yRight) / 2 - 2, (yLeft + yRight) / 2 + 2);
            }
        }

        // a folder for the charts of a test
        private static string ChartFolder()
        {
            // The path ends in a separator, so the tests append file names directly.
            string dir = Path.Combine(Path.GetTempPath(), "galdaza_charts_" + NewId()) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void RunHistogramIsDrawnToJpeg()
        {
            string jpg = Path.Combine(Path.GetTempPath(), "galdaza_hist_" + NewId() + ".jpg");
            try
            {
                // ten spans from 0 to 100: 2 of the 8 values (25 %) in the first, 1 (12 %) in the sixth, 5 (62 %) in the last
                Assert.Equal(0, Cl_DRAW_GRAF.BaseDrawHistogram(jpg, "0=5=55=95=100=100=100=100=", "Время в очереди"));
                // "0=5=55=95=100=100=100=100=" holds '='-separated values with a trailing '='. The
                // value 100 falls into the last span, not an eleventh, which is why the last span
                // holds five values.
                AssertHistogram(jpg, new Size(444, 500), new[] { 0, 5, 9 }, new[] { 25, 12, 62 });
            }
            finally
            {
                File.Delete(jpg);
            }
        }

        [Fact]
        public void RunEventIntervalHistogramsAreDrawnToJpeg()
        {
            long order, batch, shipped;
            string key = StatisticsTests.BunkerRun(out order, out batch, out shipped), dir = ChartFolder();
            try
            {
                // the orders come every 30 s: all in the last span
                Assert.Equal(0, Cl_DRAW_GRAF.DrawHistogram(Cs, key, dir + "start.jpg", order));
                AssertHistogram(dir + "start.jpg", new Size(444, 500), new[] { 9 }, new[] { 100 });
                Assert.Equal(0, Cl_DRAW_GRAF.DrawHistogramEventStart(Cs, key, dir + "start2.jpg", order));
                // Both calls draw the same chart and must produce identical bytes.
                Assert.Equal(File.ReadAllBytes(dir + "start.jpg"), File.ReadAllBytes(dir + "start2.jpg"));
                // the shipping ends 20, 40, 20 s apart: two of three in the first span, one in the last
                Assert.Equal(0, Cl_DRAW_GRAF.DrawHistogramEventFinish(Cs, key, dir + "finish.jpg", shipped));
                AssertHistogram(dir + "finish.jpg", new Size(444, 500), new[] { 0, 9 }, new[] { 67, 33 });
                Assert.Equal(0, Cl_DRAW_GRAF.DrawHistogramEventOut(Cs, key, shipped, dir + "out.jpg"));
                // The same data as finish.jpg, drawn at the smaller size of 384 x 300.
                AssertHistogram(dir + "out.jpg", new Size(384, 300), new[] { 0, 9 }, new[] { 67, 33 });
                // the orders reach the shipping two at once, at 90 and 150: 0, 60, 0 s apart
                Assert.Equal(0, Cl_DRAW_GRAF.DrawHistogramEventInterim(Cs, key, batch, dir + "interim.jpg"));
                AssertHistogram(dir + "interim.jpg", new Size(384, 300), new[] { 0, 9 }, new[] { 67, 33 });
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // the control's "Проверено" goes to the packing (20 s + 5 s) and to the weighing (40 s); a synchroniser waits
        // for both. Five batches 30 s apart wait at the control 0, 40, .., 160 s
        [Fact]
        public void RunPerformanceHistogramsAreDrawnToJpeg()
        {
            string tag = NewId().ToString(), dir = ChartFolder();
            long[] a = SimulationTests.Model(tag);
            long[] b = StatisticsTests.Packing(tag);
            StatisticsTests.Weighing(tag);
            long fromPacking = StatisticsTests.Synchroniser(tag);
            string key = SimulationTests.NewKey();
            Assert.Equal("ok", CL_NEW_MODELING_RUN.ModelingRun(Cs, key, a[2], 1000, 2, 30, 5, 1, "0", 1));
            try
            {
                // through the chain 95, 135, .., 255 s: one in each of the spans 1, 3, 6, 8, 10
                Assert.Equal(0, Cl_DRAW_GRAF.DrawHistogramPerfomChain(Cs, key, dir + "chain.jpg", a[2], b[4]));
                AssertHistogram(dir + "chain.jpg", new Size(444, 500), new[] { 0, 2, 5, 7, 9 }, new[] { 20, 20, 20, 20, 20 });
                // from the control's input to the packing's: 110, 150, 190, 230 (the first token left out)
                Assert.Equal(0, Cl_DRAW_GRAF.DrawHistogramTimePerfom(Cs, key, a[2], b[2], 1, dir + "perfom.jpg"));
                AssertHistogram(dir + "perfom.jpg", new Size(384, 300), new[] { 0, 3, 6, 9 }, new[] { 25, 25, 25, 25 });
                // the packing to its end, 25 s; to the synchroniser's release, 40 s; the synchroniser every 70 s
                Assert.Equal(0, Cl_DRAW_GRAF.DrawHistogramTimePerfom(Cs, key, b[2], b[4], 0, dir + "toEnd.jpg"));
                AssertHistogram(dir + "toEnd.jpg", new Size(384, 300), new[] { 9 }, new[] { 100 });
                Assert.Equal(0, Cl_DRAW_GRAF.DrawHistogramTimePerfom(Cs, key, b[2], fromPacking, 2, dir + "sync.jpg"));
                AssertHistogram(dir + "sync.jpg", new Size(384, 300), new[] { 9 }, new[] { 100 });
                Assert.Equal(0, Cl_DRAW_GRAF.DrawHistogramEventInterimSynch(Cs, key, b[4], dir + "interimSync.jpg"));
                AssertHistogram(dir + "interimSync.jpg", new Size(384, 300), new[] { 9 }, new[] { 100 });
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void RunQueueHistogramsAreDrawnToJpeg()
        {
            StatisticsTests.Chain c = StatisticsTests.NewChain();
            long order, batch, shipped;
            string bunker = StatisticsTests.BunkerRun(out order, out batch, out shipped), dir = ChartFolder();
            try
            {
                // the control's batches wait 40, 80, 120, 160 s
                Assert.Equal(0, Cl_DRAW_GRAF.DrawHistogramQueue(Cs, c.Key, dir + "queue.jpg"));
                AssertHistogram(dir + "queue.jpg", new Size(444, 500), new[] { 0, 3, 6, 9 }, new[] { 25, 25, 25, 25 });
                // the first order of each pair waits 30 s in the bunker, the second none
                Assert.Equal(0, Cl_DRAW_GRAF.DrawHistogramDelayBunker(Cs, bunker, dir + "bunker.jpg"));
                AssertHistogram(dir + "bunker.jpg", new Size(444, 500), new[] { 0, 9 }, new[] { 50, 50 });
                // no bunker in the chain, no queue in a run of one batch: refused, nothing drawn
                Assert.Equal(-99, Cl_DRAW_GRAF.DrawHistogramDelayBunker(Cs, c.Key, dir + "none.jpg"));
                Assert.Equal(-99, Cl_DRAW_GRAF.DrawHistogramQueue(Cs, StatisticsTests.NewChain(1).Key, dir + "none.jpg"));
                // The same file name is used for both refusals, so neither call created the file.
                Assert.False(File.Exists(dir + "none.jpg"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        // the run of ParamStatisticsTests: per token Масса 8, 8, 5 kg, Сварщик 3, 3, 2 h (summed along the chain),
        // Температура 20, 20, 26 C, Загрузка 80, 80, 50 % (not summed)
        [Fact]
        public void RunSumHistogramsAreDrawnToJpeg()
        {
            ParamStatisticsTests.Run r = ParamStatisticsTests.MakeRun();
            string dir = ChartFolder();
            try
            {
                Assert.Equal(0, Cl_DRAW_GRAF.DrawHistogramSumParam(Cs, r.Key, dir + "param.jpg", r.InA, r.OutB, "Масса", "кг"));
                // The sums are 8, 8 and 5 kg. The single 5 fills the first span (33 %) and the two
                // 8s the last (67 %).
                AssertHistogram(dir + "param.jpg", new Size(425, 330), new[] { 0, 9 }, new[] { 33, 67 });
                Assert.Equal(0, Cl_DRAW_GRAF.DrawHistogramSumResource(Cs, r.Key, dir + "resource.jpg", r.InA, r.OutB, "Сварщик", "ч", r.ProcA + "=" + r.ProcB));
                AssertHistogram(dir + "resource.jpg", new Size(425, 330), new[] { 0, 9 }, new[] { 33, 67 });
                Assert.Equal(0, Cl_DRAW_GRAF.DrawHistogramNonSumParam(Cs, r.Key, dir + "nonsum.jpg", r.ProcA, r.OpA, r.Obj, "Температура", "C"));
                // The temperatures are 20, 20 and 26. Two of three are in the first span and one
                // is in the last.
                AssertHistogram(dir + "nonsum.jpg", new Size(384, 300), new[] { 0, 9 }, new[] { 67, 33 });
                Assert.Equal(0, Cl_DRAW_GRAF.DrawHistogramNonSumResource(Cs, r.Key, dir + "nonsumres.jpg", r.ProcA, r.OpA, "Загрузка", "%"));
                // The loads are 80, 80 and 50. The 50 is the lowest value, so one of three is in
                // the first span.
                AssertHistogram(dir + "nonsumres.jpg", new Size(384, 300), new[] { 0, 9 }, new[] { 33, 67 });
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void RunSumLineChartsAreDrawnToJpeg()
        {
            ParamStatisticsTests.Run r = ParamStatisticsTests.MakeRun();
            string dir = ChartFolder();
            try
            {
                // x: how many values were summed for a token; y: their sum. Token 3 had one (5 kg, 2 h), the others two (8 kg, 3 h)
                Assert.Equal(0, Cl_DRAW_GRAF.DrawGrafSumParam(Cs, r.Key, dir + "param.jpg", "Масса", "кг"));
                // Token 3's single value gives the left marker (5) and the others' sums give the
                // right marker (8).
                AssertLine(dir + "param.jpg", 5, 8);
                Assert.Equal(0, Cl_DRAW_GRAF.DrawGrafSumResource(Cs, r.Key, dir + "resource.jpg", "Сварщик", "ч", r.ProcA + "=" + r.ProcB));
                AssertLine(dir + "resource.jpg", 2, 3);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void UserLogIsExportedToTextFile()
        {
            ulong user = (ulong)NewId();
            MelvaLix.Cl_RELATE_LOG_USER.Insert_LOG_USER(Cs, user, "log" + user, "пароль", 2, DateTime.Today.AddDays(1));
            int first, second;
            // The socket is bound to a free loopback port chosen by the system and held open while
            // both journal entries are written.
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                string port = ((IPEndPoint)udp.Client.LocalEndPoint).Port.ToString();
                first = MelvaLix.Cl_CommonFunction.Write_Event_Journal(Cs, 11, "Открытие работы", user, "127.0.0.1", port);
                second = MelvaLix.Cl_CommonFunction.Write_Event_Journal(Cs, 12, "Закрытие работы", user, "127.0.0.1", port);
            }
            string cwd, site = EnterSite(out cwd);
            try
            {
                // the file's folder D:\NORRADEX_REPORT\DIR_REPORT\ is fixed in the code; under Mono the whole path is
                // one file name in the working folder
                Cl_REPORT.MAKE_REPORT_FOR_PROC(Cs, (long)user);
                // Exactly one such file must exist. Its whole Windows path is part of its name
                // here.
                string file = Directory.GetFiles(site).Single(f => Path.GetFileName(f).StartsWith(@"D:\NORRADEX_REPORT\DIR_REPORT\LogFile_"));
                Assert.EndsWith("_.txt", file);
                // The file is written in code page 1251, which is Cyrillic.
                string[] lines = File.ReadAllLines(file, Encoding.GetEncoding(1251));
                Assert.Equal(2, lines.Length);
                // Each line ends " = event = login = user id = " followed by the value
                // Write_Event_Journal returned.
                Assert.EndsWith(" = Открытие работы = log" + user + " = " + user + " = " + first, lines[0]);
                Assert.EndsWith(" = Закрытие работы = log" + user + " = " + user + " = " + second, lines[1]);
            }
            finally
            {
                LeaveSite(site, cwd);
            }
        }

        [Fact]
        public void ProcessDescriptionIsWrittenToTextFile()
        {
            long post = NewPost("Оператор"), process = NewProc("Выдача справки", post);
            long work = AddBo(process, 1, "Работа"), check = AddBo(process, 2, "Условие"), input = AddBo(process, 4, "Вход"),
                 timed = AddBo(process, 5, "Вход по времени"), output = AddBo(process, 6, "Выход"), outTime = AddBo(process, 7, "Срок");
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_BO(Cs, new CL_ATTR_BO { propID_BO = work, propNAME_BO = "Подготовить справку",
                propSHORT_NAME_BO = "Справка", propKOD_BO = "S1", propNUMBER_OPERATION = 3, propDESCRIPTION = "По форме 2",
                propMIN_TIME = TimeSpan.FromMinutes(90), propMAX_TIME = TimeSpan.FromMinutes(150) }));
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_IF(Cs, new CL_ATTR_IF { propID_BO = check, propNAME_BO = "Данные полны?",
                propSHORT_NAME_BO = "Полны?", propKOD_BO = "I1", propNUMBER_OPERATION = 4, propDESCRIPTION = "Сверка",
                propMIN_TIME = TimeSpan.FromMinutes(5), propMAX_TIME = TimeSpan.FromMinutes(10), propPROBABILITY_YES = 70 }));
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_EVENT_INPUT(Cs, new CL_ATTR_EVENT_INPUT { propID_BO = input,
                propNAME_BO = "Запрос получен", propSHORT_NAME_BO = "Запрос", propKOD_BO = "E1", propNUMBER_OPERATION = 1, propDESCRIPTION = "Письмо" }));
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_EVENT_TIME(Cs, new CL_ATTR_EVENT_TIME { propID_BO = timed,
                propNAME_BO = "Начало дня", propSHORT_NAME_BO = "День", propKOD_BO = "T1", propNUMBER_OPERATION = 2, propDESCRIPTION = "В 9:00" }));
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_EVENT_OUTPUT(Cs, new CL_ATTR_EVENT_OUTPUT { propID_BO = output,
                propNAME_BO = "Справка выдана", propSHORT_NAME_BO = "Выдана", propKOD_BO = "O1", propNUMBER_OPERATION = 5,
                propDESCRIPTION = "Лично", propDELAY_MIN = TimeSpan.FromMinutes(15), propDELAY_MAX = TimeSpan.FromMinutes(45) }));
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_EVENT_OUT_TIME(Cs, new CL_ATTR_EVENT_OUT_TIME { propID_BO = outTime,
                propNAME_BO = "Срок истёк", propSHORT_NAME_BO = "Срок", propKOD_BO = "OT", propNUMBER_OPERATION = 6,
                propDESCRIPTION = "Три дня", propTYPE_DELAY = 1, propTERM = DateTime.Today,
                propDELAY_MIN = TimeSpan.FromMinutes(60), propDELAY_MAX = TimeSpan.FromMinutes(120) }));
            string site = Path.Combine(Path.GetTempPath(), "galdaza_descr_" + process) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(site);
            try
            {
                Cl_REPORT.MAKE_FILE_description_FOR_operation(Cs, process.ToString(), post.ToString(), site);
                // Blank lines are dropped, so only the text lines and their order are compared.
                string[] lines = File.ReadAllLines(site + "App_Work_Folder\\descript_" + process + "_" + post + ".txt", Encoding.GetEncoding(1251))
                    .Where(l => l.Trim() != "").ToArray();
                // Sections come in the order operations, conditional operations, inputs, outputs.
                // Kind 7 is listed among the outputs. Times appear as hh:mm, so 90 minutes is
                // 01:30. The timed input and the deadline show no term.
                Assert.Equal(new[] {
                    "ОПЕРАЦИИ", "Номер операции - 3", "Подготовить справку", "По форме 2",
                    "Минимальная нормативная длительность выполнения операции (час:мин) - 01:30",
                    "Максимальная нормативная длительность выполнения операции (час:мин) - 02:30",
                    "УСЛОВНЫЕ ОПЕРАЦИИ", "Номер операции - 4", "Данные полны?", "Сверка", "Вероятность в процентах варианта <Да> - 70",
                    "Минимальная нормативная длительность выполнения операции (час:мин) - 00:05",
                    "Максимальная нормативная длительность выполнения операции (час:мин) - 00:10",
                    "ВХОДЫ ПРОЦЕДУРЫ", "Номер операции - 1", "Вход - Запрос получен", "Письмо",
                    "Номер операции - 2", "Вход - Начало дня", "В 9:00",
                    "ВЫХОДЫ ПРОЦЕДУРЫ", "Номер операции - 5", "Справка выдана", "Лично",
                    "Минимальная нормативная задержка передачи события (час:мин) - 00:15",
                    "Максимальная нормативная задержка передачи события (час:мин) - 00:45",
                    "Номер операции - 6", "Срок истёк", "Три дня",
                    "Минимальная нормативная задержка передачи события (час:мин) - 01:00",
                    "Максимальная нормативная задержка передачи события (час:мин) - 02:00" }, lines);
            }
            finally
            {
                Directory.Delete(site, true);
            }
        }

        [Fact]
        public void WordTemplatesAreNamedByPatterns()
        {
            string cwd, site = EnterSite(out cwd);
            try
            {
                // Each bookmark becomes name:kind:type, joined by spaces in the template's order.
                Func<List<Cl_BM>, string> text = l => string.Join(" ", l.Select(m => m.propNameBM + ":" + m.propKindBM + ":" + m.propTypeBM));
                string name = Cl_REPORT.ReadNameWordTamplate("1", site);
                Assert.Equal("Описание процедуры", name);
                Assert.Equal("Title:F:text NameProc:F:sql Operations:F:sql Note:F:file", text(Cl_REPORT.ReadRollBookmark("1", site, name)));
                // pic1 is not in Patterns.xml: it reads as a text bookmark
                name = Cl_REPORT.ReadNameWordTamplateModel("1", site);
                Assert.Equal("Результаты моделирования", name);
                Assert.Equal("NameProc:F:sql pic1:F:text", text(Cl_REPORT.ReadRollBookmarkModeling("1", site, name)));
                name = Cl_REPORT.ReadNameWordTamplateForManual("1", site);
                Assert.Equal("Руководство", name);
                Assert.Equal("NamePost:F:sql Processes:F:sql", text(Cl_REPORT.ReadRollBookmarkForManual("1", site, name)));

                // App settings: the template's file in the folder FolderTemplate
                string path = Cl_REPORT.GetPuthTemplate("1");
                // The setting uses '/' and is relative to the working folder.
                Assert.Equal("ReportPatterns/Описание процедуры.docx", path);
                // With an empty folder, the template is read through the relative path, which only
                // works while the site is the working folder.
                Assert.Equal(new[] { "Title", "NameProc", "Operations", "Note" },
                    Cl_REPORT.ReadListBM_From_Template("1", "", path));

                // a pattern that is not there, a template that is not there
                var e = Assert.Throws<ApplicationException>(() => Cl_REPORT.ReadNameWordTamplate("9", site));
                // The message starts with the method's name and an error number.
                Assert.StartsWith("ReadNameWordTamplate: 4 error.", e.Message);
                e = Assert.Throws<ApplicationException>(() => Cl_REPORT.ReadRollBookmark("1", site, "Нет такого"));
                // An error from an inner call is added after ">>", so the outer method's name
                // comes first.
                Assert.StartsWith("ReadRollTemplate: 2 error.>>ReadListBM_From_Template: 2 error.", e.Message);
            }
            finally
            {
                LeaveSite(site, cwd);
            }
        }

        [Fact]
        public void BookmarkValuesComeFromTextFileAndQuery()
        {
            long post = NewPost("Оператор"), process = NewProc("Учёт заявок", post);
            AddBo(process, 1, "Регистрация");
            AddBo(process, 4, "Заявка");
            AddBo(process, 1, "Передача");
            string cwd, site = EnterSite(out cwd);
            try
            {
                List<Cl_Param> setup = Cl_REPORT.ReadRollParameters();
                // Each parameter reads as name:mark:value, and both parameters start at 0.
                Assert.Equal(new[] { "Процедура:@ID_PROC:0", "Должность:@ID_POST:0" },
                    setup.Select(p => p.propNameParam + ":" + p.propMarkParam + ":" + p.propValueParam));
                var values = new List<CL_Parameter> {
                    new CL_Parameter { propNameParam = "@ID_PROC", propValueParam = process.ToString() },
                    new CL_Parameter { propNameParam = "@ID_POST", propValueParam = post.ToString() } };
                string dir = site + "ReportPatterns" + Path.DirectorySeparatorChar;

                Assert.Equal(new[] { "Описание процедуры" }, Cl_REPORT.ReadRollRow("1", "Title", "text", dir, Cs, values));
                Assert.Equal(new[] { "Описание составлено по данным базы процессов.", "Утверждаю: __________" },
                    Cl_REPORT.ReadRollRow("1", "Note", "file", dir, Cs, values));
                // each row: its columns, each followed by " =", the last '=' cut
                Assert.Equal(new[] { "Учёт заявок " }, Cl_REPORT.ReadRollRow("1", "NameProc", "sql", dir, Cs, values));
                // Only kind-1 objects appear, in the order they were added. The input event
                // "Заявка" is left out.
                Assert.Equal(new[] { "Регистрация ", "Передача " }, Cl_REPORT.ReadRollRow("1", "Operations", "sql", dir, Cs, values));
                Assert.Equal(new[] { "Учёт заявок " },
                    Cl_REPORT.ReadRollRow("1", "Processes", "sql", site + "ManualPatterns/", Cs, values));
                // a bookmark that the pattern does not name
                Assert.Equal(new[] { "  " }, Cl_REPORT.ReadRollRow("1", "Date", "text", dir, Cs, values));
                // a query whose parameter has no value
                var e = Assert.Throws<ApplicationException>(() => Cl_REPORT.ReadRollRow("1", "NameProc", "sql", dir, Cs, new List<CL_Parameter>()));
                Assert.StartsWith("ReadRollRow: 122 error.", e.Message);
            }
            finally
            {
                LeaveSite(site, cwd);
            }
        }

        [Fact]
        public void WordDocumentGetsBookmarkTextAndPicture()
        {
            string cwd, site = EnterSite(out cwd);
            try
            {
                string doc = site + "report.docx", jpg = site + "chart.jpg";
                // The report is written to a copy, so the site's template stays as shipped.
                File.Copy(site + "ReportModeling/Результаты моделирования.docx", doc);
                Graphics g;
                using (Bitmap b = WhiteBitmap(60, 40, out g))
                {
                    Cl_DRAW_GRAF.DrawArrow(g, new Point(5, 20), new Point(55, 20));
                    g.Dispose();
                    b.Save(jpg, ImageFormat.Jpeg);
                }

                // The document must be disposed, which saves it, before InsertAPicture opens the
                // same file by its path.
                using (WordprocessingDocument w = WordprocessingDocument.Open(doc, true))
                {
                    BookmarkStart bm = w.MainDocumentPart.Document.Body.Descendants<BookmarkStart>().Single(m => m.Name == "NameProc");
                    Cl_REPORT.ReplaceInBookmark(bm, "Сборка узла");
                }
                Cl_REPORT.InsertAPicture(doc, jpg);

                using (WordprocessingDocument w = WordprocessingDocument.Open(doc, false))
                {
                    Body body = w.MainDocumentPart.Document.Body;
                    BookmarkStart name = body.Descendants<BookmarkStart>().Single(m => m.Name == "NameProc");
                    // The label "Процедура: " before the bookmark is kept, and the new text
                    // follows it.
                    Assert.Equal("Процедура: Сборка узла", name.Parent.InnerText);
                    // The bookmark now holds exactly one run, followed directly by its end.
                    Assert.IsType<Run>(name.NextSibling());
                    Assert.IsType<BookmarkEnd>(name.NextSibling().NextSibling());

                    BookmarkStart pic = body.Descendants<BookmarkStart>().Single(m => m.Name == "pic1");
                    Run run = pic.NextSibling<Run>();
                    // The picture's run adds no text to the paragraph.
                    Assert.Equal("  ", pic.Parent.InnerText);
                    string embed = run.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().Single().Embed;
                    var image = (ImagePart)w.MainDocumentPart.GetPartById(embed);
                    Assert.Equal("image/jpeg", image.ContentType);
                    using (var s = new MemoryStream())
                    {
                        image.GetStream().CopyTo(s);
                        // The image is embedded byte for byte as the JPEG file.
                        Assert.Equal(File.ReadAllBytes(jpg), s.ToArray());
                    }
                }
            }
            finally
            {
                LeaveSite(site, cwd);
            }
        }
    }
}
