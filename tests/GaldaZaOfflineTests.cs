/*
 * Checks GaldaZa routines that need no database, each on inputs built in memory. The tests cover a
 * tree view filled from organisation XML, durations scaled by a piecewise-linear modifier curve,
 * checks of time and date strings, hashing, random draws, a centre queue written to XML, figures
 * drawn into a bitmap, free workplaces in centres, and process-plan XML rewritten or turned into
 * strings and event lists. Points, InkedPixels, CentreWith and Plan supply shared inputs. No test
 * depends on another's state, so they can run in any order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using GaldaZa;
using Xunit;

namespace Tests
{
    // GaldaZa jobs that need no database
    public class GaldaZaOfflineTests
    {
        /// <summary>
        /// The tree gets a fixed root caption, and the organisation becomes its first child, with
        /// every nested vroot becoming a child node in turn.
        /// </summary>
        [Fact]
        public void OrganisationPlanIsShownInTreeView()
        {
            var tree = new TreeView();
            // The control is passed by ref, and the nodes are read back from that same instance
            // below.
            var form = new Cl_FormTreeViewOrg(ref tree);
            form.ReadInformObject_To_Treevie(
                "<vroot id='1' Name='Организация' type='org'>" +
                "<vroot id='2' Name='Отдел' type='unit'><vroot id='3' Name='Инженер' type='post'/></vroot></vroot>");

            TreeNode org = tree.Nodes[0].Nodes[0];
            Assert.Equal("Организационно-штатная структура", tree.Nodes[0].Text);
            Assert.Equal("Организация", org.Text);
            // The id attribute must land in Tag as a boxed int: Assert.Equal compares objects
            // here, so a long or string 1 would not be equal.
            Assert.Equal(1, org.Tag);
            // The image index follows the type attribute: org gives 0, unit gives 2 and post gives
            // 3.
            Assert.Equal(0, org.ImageIndex);
            Assert.Equal("Отдел", org.Nodes[0].Text);
            Assert.Equal(2, org.Nodes[0].ImageIndex);
            Assert.Equal("Инженер", org.Nodes[0].Nodes[0].Text);
            Assert.Equal(3, org.Nodes[0].Nodes[0].ImageIndex);
            // After loading, the organisation node, not the fixed root, is left selected.
            Assert.Same(org, tree.SelectedNode);
        }

        /// <summary>
        /// The curve is a triangle: value 1 at time 0, 2 at time 60 and 1 again at 120. A new list
        /// is built on each call so that a test can Skip points without affecting the others.
        /// </summary>
        private static List<Cl_POINT_MODIFIER> Points()
        {
            return new List<Cl_POINT_MODIFIER>
            {
                new Cl_POINT_MODIFIER { propTIME_POINT = 0, propVALUE_POINT = 1.0 },
                new Cl_POINT_MODIFIER { propTIME_POINT = 60, propVALUE_POINT = 2.0 },
                new Cl_POINT_MODIFIER { propTIME_POINT = 120, propVALUE_POINT = 1.0 },
            };
        }

        /// <summary>
        /// The arguments as the asserts use them are the minimum multiplier, the base duration, the
        /// model time and the curve. The duration is divided by the larger of the interpolated
        /// value and the minimum.
        /// </summary>
        [Fact]
        public void DurationIsScaledByModifierInterval()
        {
            // at 30 the modifier is 1.5 (linear between 1 and 2): 90 / 1.5
            Assert.Equal(60.0, A_MODIFIER_INTERVAL.COMPUTATION_NEW_DELTA(0.5, 90, 30, Points()), 6);
        }

        /// <summary>
        /// The curve's period is the time of its last point, 120 here, and model times are taken
        /// within that period before interpolating.
        /// </summary>
        [Fact]
        public void ModifierIntervalWrapsRespectsMinimumAndReportsErrors()
        {
            // past the last point the interval repeats: 150 -> 30
            Assert.Equal(60.0, A_MODIFIER_INTERVAL.COMPUTATION_NEW_DELTA(0.5, 90, 150, Points()), 6);
            // at the last point itself the interval starts again: 120 -> 0
            Assert.Equal(90.0, A_MODIFIER_INTERVAL.COMPUTATION_NEW_DELTA(0.5, 90, 120, Points()), 6);
            // before the first point: from the last point's value (1 at 0, 2 at 60)
            Assert.Equal(60.0, A_MODIFIER_INTERVAL.COMPUTATION_NEW_DELTA(0.5, 90, 30, Points().Skip(1).ToList()), 6);
            // a modifier below the minimum multiplier gives way to the minimum
            Assert.Equal(30.0, A_MODIFIER_INTERVAL.COMPUTATION_NEW_DELTA(3.0, 90, 30, Points()), 6);
            // An empty curve is refused with an ApplicationException, not a division result. The
            // message begins with the method name and error code 1.
            var ex = Assert.Throws<ApplicationException>(() =>
                A_MODIFIER_INTERVAL.COMPUTATION_NEW_DELTA(0.5, 90, 30, new List<Cl_POINT_MODIFIER>()));
            Assert.StartsWith("COMPUTATION_NEW_DELTA: 1 error", ex.Message);
        }

        /// <summary>
        /// The string has a three-digit day field followed by hours, minutes and seconds. 0 means
        /// valid, 2 is a bad minute, 3 is a bad second and 4 is a wrong width of the day field.
        /// </summary>
        [Fact]
        public void DayTimeStringIsChecked()
        {
            // The upper bounds of each field are accepted.
            Assert.Equal(0, Cl_OBMEN_DAY.CheckTimeDay("001:23:59:59"));
            Assert.Equal(2, Cl_OBMEN_DAY.CheckTimeDay("001:10:75:00"));
            Assert.Equal(3, Cl_OBMEN_DAY.CheckTimeDay("001:10:30:75"));
            Assert.Equal(4, Cl_OBMEN_DAY.CheckTimeDay("01:10:30:00"));
        }

        [Fact]
        public void DateAndTimeStringsAreChecked()
        {
            // Hour 25 is accepted here, so this check does not cap hours at 23. Codes 2, 3 and 4
            // mean bad minutes, bad seconds and a wrong field width.
            Assert.Equal(0, Cl_CommonFunc.CheckTime("25:59:59"));
            Assert.Equal(2, Cl_CommonFunc.CheckTime("10:60:00"));
            Assert.Equal(3, Cl_CommonFunc.CheckTime("10:00:60"));
            Assert.Equal(4, Cl_CommonFunc.CheckTime("1:00:00"));
            // CheckTimeT takes two fields. A first field of 60 gives 1, a second field of 60 gives
            // 2, and a third field gives 3.
            Assert.Equal(0, Cl_CommonFunc.CheckTimeT("59:59"));
            Assert.Equal(1, Cl_CommonFunc.CheckTimeT("60:00"));
            Assert.Equal(2, Cl_CommonFunc.CheckTimeT("10:60"));
            Assert.Equal(3, Cl_CommonFunc.CheckTimeT("10:00:00"));
            // A leap day is accepted only in a leap year, and the common-year case returns 1.
            Assert.Equal(0, Cl_CommonFunc.CheckDate("2024-02-29"));
            Assert.Equal(1, Cl_CommonFunc.CheckDate("2023-02-29"));
        }

        [Fact]
        public void ObfuscatedStringIsDecoded()
        {
            // letters of "xycdefghjk" stand for digits 0..9; the value is 8971354 less the number
            Assert.Equal("8969998", Cl_CommonFuncUtility.decode_string("ydfg"));
        }

        /// <summary>
        /// The expected value is the standard MD5 digest of "abc", written as lower-case hex.
        /// </summary>
        [Fact]
        public void Md5HashIsMadeAndVerified()
        {
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Cl_CommonFunction.GetMd5Hash("abc"));
            // Verification ignores the case of the hex digits but rejects a different input.
            Assert.True(Cl_CommonFunction.VerifyMd5Hash("abc", "900150983CD24FB0D6963F7D28E17F72"));
            Assert.False(Cl_CommonFunction.VerifyMd5Hash("abd", "900150983cd24fb0d6963f7d28e17f72"));
        }

        [Fact]
        public void RandomValuesAndTimesStayInTheirRanges()
        {
            // Fifty rounds are used because the draws are random. Assert.InRange is inclusive, so
            // both bounds are allowed.
            for (int i = 0; i < 50; i++)
            {
                Assert.InRange(Cl_Random_VALTAVAN.GetRandomNum(5, 10), 5, 10);
                Assert.InRange(Cl_Random_VALTAVAN.GetRandom_0_1(), 0.0, 1.0);
                Assert.InRange(Cl_Random_VALTAVAN.iGetRandomNumber(), 1, 100);
                // The Random is seeded with the loop index, so these draws repeat from run to run.
                Assert.InRange(Cl_CommonFunction.GetRandomValueNew(new Random(i)), 0, 99);
                // sum of six uniform values: within mean +- 3 * sqrt(2) * (max - min) / 6
                Assert.InRange(Cl_CommonFunction.GetRandomNormValue(10, 20), 15 - 7.08, 15 + 7.08);
            }
            // When the minimum equals the maximum, the result is exactly that value.
            Assert.Equal(7.0, Cl_CommonFunction.GetRandomNormValue(7, 7));
            // Two Randoms with the same seed give the same first NextDouble. So the method must
            // take exactly one draw u and return -ln(u) / rate, an exponential gap with mean 1 /
            // rate, which is 2 here.
            double u = new Random(3).NextDouble();
            Assert.Equal(-Math.Log(u) / 0.5, Cl_CommonFunction.DeltaTimePuassonValue(0.5, new Random(3)), 9);
        }

        [Fact]
        public void CentreQueueIsSerialisedToXml()
        {
            var queue = new List<Event_from_queue>
            {
                new Event_from_queue { Id_Proc = 11, NameEvent = "Заявка", Id_Event = 101, token = 3, time_event = 15, priority_proc = 2, Id_Role = 9 },
            };
            string xml = Cl_SerializeQueue.SerializeQueue_to_String(queue);

            // The XML is read back through a different type, Event_from_queue_serialized, so the
            // element names written must match that type's members.
            var back = (List<Event_from_queue_serialized>)new XmlSerializer(typeof(List<Event_from_queue_serialized>))
                .Deserialize(new StringReader(xml));
            // One queue entry must give exactly one record.
            var rec = Assert.Single(back);
            Assert.Equal(11, rec.Id_Proc);
            Assert.Equal("Заявка", rec.NameEvent);
            Assert.Equal(101, rec.Id_Event);
            Assert.Equal(3, rec.token);
            Assert.Equal(15, rec.time_event);
            Assert.Equal(2, rec.priority_proc);
        }

        /// <summary>
        /// Counts the dark pixels, those with a red component below 128, after draw runs on a 200 x
        /// 120 white bitmap.
        /// </summary>
        private static int InkedPixels(Action<Graphics> draw)
        {
            using (var bmp = new Bitmap(200, 120))
            {
                // The Graphics is disposed before the pixels are read, so all drawing is flushed
                // into the bitmap.
                using (var g = Graphics.FromImage(bmp))
                {
                    // Untouched pixels stay white with red 255, so they are never counted.
                    g.Clear(Color.White);
                    draw(g);
                }
                int n = 0;
                for (int x = 0; x < bmp.Width; x++)
                    for (int y = 0; y < bmp.Height; y++)
                        if (bmp.GetPixel(x, y).R < 128) n++;
                return n;
            }
        }

        [Fact]
        public void DiagramFiguresAreDrawnIntoBitmap()
        {
            // Each figure is drawn on a fresh bitmap, so one figure's ink cannot make another
            // pass.
            Action<Cl_DRAW_FIGURE>[] figures = { f => f.DrawRoundRect(), f => f.DrawIfProcY(), f => f.DrawEvent4(), f => f.DrawRect(), f => f.DrawLine() };
            foreach (var draw in figures)
            {
                Assert.True(InkedPixels(g =>
                {
                    // The box at (40, 20), 100 by 50, lies inside the 200 x 120 bitmap. More than
                    // 50 dark pixels shows that the figure was actually drawn.
                    var f = new Cl_DRAW_FIGURE { propGRAFICS = g, propPEN = new Pen(Color.Black, 2), propTEXT = "Процедура",
                        prop_xF = 40, prop_yF = 20, prop_widthF = 100, prop_heightF = 50, prop_radiusF = 8 };
                    draw(f);
                }) > 50);
            }
        }

        [Fact]
        public void ModelFiguresAreDrawnIntoBitmap()
        {
            Action<Cl_DRAW_FIGURE_MODEL>[] figures = { f => f.DrawRoundRect(), f => f.DrawQueue(), f => f.DrawEvent6() };
            foreach (var draw in figures)
            {
                Assert.True(InkedPixels(g =>
                {
                    var f = new Cl_DRAW_FIGURE_MODEL { propGRAFICS = g, propPEN = new Pen(Color.Black, 2), propTEXT = "Очередь",
                        prop_xF = 40, prop_yF = 20, prop_widthF = 100, prop_heightF = 40, prop_radiusF = 8 };
                    draw(f);
                }) > 50);
            }
        }

        /// <summary>
        /// One array entry per workplace, where 1 is busy and 0 is free. count_resource is kept
        /// equal to the array length, and the role is always 7.
        /// </summary>
        private static Center CentreWith(params int[] resources)
        {
            return new Center { ID_ROLE = 7, NAME_ROLE = "Инженер", count_resource = resources.Length, resources = resources,
                queue_center = new List<Event_from_queue>() };
        }

        [Fact]
        public void FreeWorkplaceIsFoundInCentre()
        {
            var centres = new List<Center> { CentreWith(1, 0, 0) };
            // With workplaces (1, 0, 0), the first free one for role 7 is at index 1.
            Assert.Equal(1, Cl_MODEL_WITH_SUBPROCESS_BUNKER.CheckBusyCenterRole(centres, 7));
            Assert.Equal(2, CLASS_MISC_FUNC.verify_busy_resource(CentreWith(1, 1, 0)));
            // Both helpers return the index of the first free workplace: 2 for (1, 1, 0).
            Assert.Equal(2, Cl_MODEL_AUXILIARY.Get_free_resurce(CentreWith(1, 1, 0)));
        }

        [Fact]
        public void BusyCentreAndUnknownRoleAreReported()
        {
            // A centre with every workplace busy gives -1.
            Assert.Equal(-1, Cl_MODEL_WITH_SUBPROCESS_BUNKER.CheckBusyCenterRole(new List<Center> { CentreWith(1, 1) }, 7));
            Assert.Equal(-1, CLASS_MISC_FUNC.verify_busy_resource(CentreWith(1, 1)));
            // A role that no centre has is an error with code 2, not -1.
            var ex = Assert.Throws<ApplicationException>(() =>
                Cl_MODEL_WITH_SUBPROCESS_BUNKER.CheckBusyCenterRole(new List<Center> { CentreWith(0) }, 8));
            Assert.StartsWith("CheckBusyCenterRole: 2 error", ex.Message);
        }

        [Fact]
        public void ModelTimeIsWrittenAsHoursMinutesSeconds()
        {
            // 93665 seconds is 26 × 3600 = 93600, plus 65 seconds, which is 1:05. Hours are not
            // wrapped at 24.
            Assert.Equal("26:01:05", Cl_MODEL_AUXILIARY.TransformTime("93665"));
        }

        /// <summary>
        /// Two layers, in which out event 102 of procedure 11 and in event 103 of procedure 12
        /// share the name "Принято".
        /// </summary>
        private const string Plan =
            "<vroot>" +
            "<layer id='1'><proc id='11' Name='Приём' Role='Секретарь' idRole='7' type='1'/>" +
            "<event type='in' idp='11' Name='Заявка' id='101' kind='5' h_kod='5'/>" +
            "<event type='out' idp='11' Name='Принято' id='102' kind='7' h_kod='6'/></layer>" +
            "<layer id='2'><proc id='12' Name='Проверка' Role='Инженер' idRole='8' type='1'/>" +
            "<event type='in' idp='12' Name='Принято' id='103' kind='5' h_kod='6'/>" +
            "<event type='out' idp='12' Name='Готово' id='104' kind='6' h_kod='7'/></layer>" +
            "</vroot>";

        [Fact]
        public void ProcessPlanXmlIsRecoloured()
        {
            XElement painted = XElement.Parse(ReadBD.PaintPairTimePlanProcessDynamic(Plan));
            // The ids are unique within the plan, so ToDictionary cannot hit a duplicate key.
            var kinds = painted.Descendants("event").ToDictionary(e => (string)e.Attribute("id"), e => (string)e.Attribute("kind"));
            // the pair "Принято" (out kind 7, in kind 5) gets one colour; the unpaired input keeps its kind
            Assert.Equal("11", kinds["102"]);
            Assert.Equal("11", kinds["103"]);
            Assert.Equal("5", kinds["101"]);
            Assert.Equal("6", kinds["104"]);

            // The out event that has a matching input gets kind 9.
            XElement matched = XElement.Parse(ReadBD.ChangeMatchEventTimePlanProcess(Plan));
            Assert.Equal("9", (string)matched.Descendants("event").Single(e => (string)e.Attribute("id") == "102").Attribute("kind"));
            // For an unclosed root, an error string is returned instead of an exception.
            Assert.Equal("Err Kod=2", ReadBD.PaintPairTimePlanProcessDynamic("<vroot>"));
        }

        [Fact]
        public void LayerStringOfModelIsBuilt()
        {
            // Layers are joined by '#' and the items of a layer by '&'. After '%' come the links.
            // For example, "e4:5_101:Start" is an event of kind 4 with h_kod 5 and id 101,
            // "p11:P1:R1:1" is procedure 11 with its name, role and type, and "e5_101:p11" links
            // that event into the procedure.
            string layers = Cl_MODELING.MAKING_STRING_LAYER_FOR_DRAW_MODEL("",
                "<vroot><layer id='1'><proc id='11' Name='P1' Role='R1' type='1'/>" +
                "<event type='in' idp='11' Name='Start' id='101' kind='4' h_kod='5'/>" +
                "<event type='out' idp='11' Name='Done' id='102' kind='6' h_kod='6'/></layer></vroot>");
            Assert.Equal("e4:5_101:Start#p11:P1:R1:1#e6:6_102:Done%e5_101:p11&p11:e6_102", layers);
        }

        [Fact]
        public void InAndOutEventsAreListedFromGraphXml()
        {
            XElement graph = XElement.Parse(Plan);
            // Out and in events are listed in document order, with idp, kind and h_kod copied into
            // Id_Proc, kind_event and h_kod.
            List<VxodEvent> outs = Cl_MODEL_WITH_SUBPROCESS.GET_LIST_VIX_EVENT("", graph);
            List<VxodEvent> ins = Cl_MODEL_WITH_SUBPROCESS.GET_LIST_VXOD_EVENT("", graph);
            Assert.Equal(new long[] { 102, 104 }, outs.Select(e => e.Id_Event));
            Assert.Equal(new long[] { 101, 103 }, ins.Select(e => e.Id_Event));
            Assert.Equal("Принято", ins[1].NameEvent);
            Assert.Equal(12, ins[1].Id_Proc);
            Assert.Equal(5, ins[1].kind_event);
            Assert.Equal(6, ins[1].h_kod);
        }

        [Fact]
        public void StartEventIsFannedOutToOtherProcedures()
        {
            // Procedure 12 also starts at "Start", while its "Other" input has a different name.
            XElement graph = XElement.Parse(
                "<vroot><layer id='1'><proc id='11' idRole='7'/><proc id='12' idRole='8'/>" +
                "<event type='in' idp='11' Name='Start' id='101' kind='4'/>" +
                "<event type='in' idp='12' Name='Start' id='102' kind='4'/>" +
                "<event type='in' idp='12' Name='Other' id='103' kind='4'/></layer></vroot>");
            var future = new List<ElementEvent>();
            // For the given event of procedure 11, one future event is appended for each other
            // input block with the same name. The count added is returned, and token and time are
            // copied from the source event.
            int added = new Cl_MODEL_CHANGE_LIST().multiply_FutureEvent(graph,
                new ElementEvent { Id_Event = 101, NameEvent = "Start", token = 3, time_event = 15 }, ref future);

            Assert.Equal(1, added);
            ElementEvent e = Assert.Single(future);
            Assert.Equal(102, e.Id_Event);
            Assert.Equal(12, e.Id_Proc);
            // The role comes from the idRole of the target procedure, not from the source event.
            Assert.Equal(8, e.Id_Role);
            Assert.Equal(3, e.token);
            Assert.Equal(15, e.time_event);
        }
    }
}
