/*
 * Tests that write the attributes of each kind of process block through WriteBD or Cl_OBMEN_DAY
 * and read them back through ReadBD or Cl_OBMEN_DAY, on the minute scale and on the day scale.
 * Each test builds its own process and blocks with the Make helpers and takes fresh ids from
 * NewId, so no test depends on rows written by another. Every write is expected to return 0 when
 * the block exists and 1 when it does not. Where the library has no reader, Db.Scalar checks the
 * table directly. The tests also cover the product version, adding a node to the input graph, and
 * renaming a block and dropping its attributes.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using GaldaZa;
using Xunit;
using static Tests.Make;

namespace Tests
{
    // Attributes of the blocks of a process by kind (WriteBD, ReadBD, ReadDB,
    // Cl_OBMEN_DAY), the input graph's new node and the product's version
    public class AttributeTests
    {
        /// <summary>
        /// Every library call in these tests takes this one connection string.
        /// </summary>
        private static readonly string Cs = Db.ConnectionString;

        // a process of a new post, written through the library's write jobs
        private static long NewProcess()
        {
            // The blocks of each test are added to this process. The second argument of AddBo is
            // the kind number of the block.
            return NewProc("Приём заявки", NewPost("Диспетчер"));
        }

        /// <summary>
        /// The expected times show that Min(n) is n minutes.
        /// </summary>
        [Fact]
        public void OperationAndBunkerAttributesAreWrittenAndReadBack()
        {
            long process = NewProcess();
            long operation = AddBo(process, 1, "Операция"), bunker = AddBo(process, 9, "Бункер");

            var bo = new CL_ATTR_BO { propID_BO = operation, propNAME_BO = "Проверить заявку", propSHORT_NAME_BO = "Проверка",
                propKOD_BO = "OP1", propNUMBER_OPERATION = 3, propDESCRIPTION = "Сверка с договором",
                propMIN_TIME = Min(90), propMAX_TIME = Min(150) };
            // A write with a known block returns 0.
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_BO(Cs, bo));
            // The second write goes to the same block and must replace the name and the maximum
            // while leaving the minimum at 90 minutes.
            bo.propNAME_BO = "Проверить заявку клиента";
            bo.propMAX_TIME = Min(180);
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_BO(Cs, bo));

            CL_ATTR_BO read = ReadBD.TAKE_ATTRIB_BO(Cs, operation);
            // The readers are expected to leave propID_BO at 0; only the attribute fields are
            // filled.
            Assert.Equal(0, read.propID_BO);
            Assert.Equal(new object[] { "Проверить заявку клиента", "Проверка", "OP1", 3, "Сверка с договором", Min(90), Min(180) },
                new object[] { read.propNAME_BO, read.propSHORT_NAME_BO, read.propKOD_BO, read.propNUMBER_OPERATION,
                    read.propDESCRIPTION, read.propMIN_TIME, read.propMAX_TIME });
            // Scale 1 gives "min-max" in seconds: 90 minutes makes 5400 and 180 minutes makes
            // 10800. Scale 2 below gives the same span in minutes.
            Assert.Equal("5400-10800", ReadBD.TAKE_ATTRIB_BO_TIME(Cs, operation, 1));
            Assert.Equal("90-180", ReadBD.TAKE_ATTRIB_BO_TIME(Cs, operation, 2));

            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_BUNKER(Cs, new CL_ATTR_BUNKER { propID_BO = bunker, propNAME_BO = "Сбор заявок",
                propSHORT_NAME_BO = "Сбор", propKOD_BO = "BN1", propNUMBER_OPERATION = 4, propDESCRIPTION = "Копит заявки",
                propMIN_TIME = Min(5), propMAX_TIME = Min(10), propNUMBER_ORDER_COLLECT = 12 }));
            // The bunker carries the operation fields plus the number of orders it collects, here
            // 12.
            CL_ATTR_BUNKER b = ReadBD.TAKE_ATTRIB_BUNKER(Cs, bunker);
            // 0L is needed because propID_BO is a long, and a boxed int would not equal it.
            Assert.Equal(new object[] { 0L, "Сбор заявок", "Сбор", "BN1", 4, "Копит заявки", Min(5), Min(10), 12 },
                new object[] { b.propID_BO, b.propNAME_BO, b.propSHORT_NAME_BO, b.propKOD_BO, b.propNUMBER_OPERATION,
                    b.propDESCRIPTION, b.propMIN_TIME, b.propMAX_TIME, b.propNUMBER_ORDER_COLLECT });
            // the kinds are kept apart: the bunker has no operation's attributes
            Assert.Null(ReadBD.TAKE_ATTRIB_BO(Cs, bunker).propNAME_BO);
        }

        /// <summary>
        /// The four links each write one object id and name into the operation's attribute row.
        /// </summary>
        [Fact]
        public void OperationIsLinkedToObjectsItWorksOn()
        {
            long process = NewProcess();
            long operation = AddBo(process, 1, "Сборка");
            // The linked objects are bare ids. No rows are made for them, so the links store them
            // as given.
            long input = NewId(), output = NewId(), norm = NewId(), tool = NewId();

            // a link before any attribute: the operation reads with empty attributes
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_BO_FOR_ID_INPUT(Cs, operation, input, "Корпус"));
            // Once the input link has been made, the operation reads with its block name from
            // AddBo, an empty short name, number 0, "Отсутствует" as description and a zero
            // maximum time.
            CL_ATTR_BO read = ReadBD.TAKE_ATTRIB_BO(Cs, operation);
            Assert.Equal(new object[] { "Сборка", "", 0, "Отсутствует", TimeSpan.Zero },
                new object[] { read.propNAME_BO, read.propSHORT_NAME_BO, read.propNUMBER_OPERATION, read.propDESCRIPTION, read.propMAX_TIME });

            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_BO(Cs, new CL_ATTR_BO { propID_BO = operation, propNAME_BO = "Сборка узла",
                propSHORT_NAME_BO = "Сборка", propKOD_BO = "S1", propNUMBER_OPERATION = 1, propDESCRIPTION = "Узел",
                propMIN_TIME = Min(30), propMAX_TIME = Min(45) }));
            // These links come after a full attribute write, so they must add to the row without
            // overwriting it.
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_BO_FOR_ID_OUTPUT(Cs, operation, output, "Узел"));
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_BO_FOR_ID_NORM(Cs, operation, norm, "Норма сборки"));
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_BO_FOR_ID_INSTRUMENT(Cs, operation, tool, "Ключ"));

            // CONCAT_WS joins the four id and name pairs into one value, so a single comparison
            // shows that each separate link kept the columns written by the others.
            Assert.Equal(string.Join("|", input, "Корпус", output, "Узел", norm, "Норма сборки", tool, "Ключ"),
                Db.Scalar("SELECT CONCAT_WS('|', FK_ID_INPUT_OBJECT, NAME_INPUT_OBJECT, FK_ID_OUTPUT_OBJECT, NAME_OUTPUT_OBJECT, " +
                          "FK_ID_NORM_OBJECT, NAME_NORM_OBJECT, FK_ID_INSTRUMMENT_OBJECT, INSTRUMENT) FROM TATTRIB_BO WHERE ID_BO = @id",
                          "@id", operation));
            // the links leave the attributes as they were
            Assert.Equal("30-45", ReadBD.TAKE_ATTRIB_BO_TIME(Cs, operation, 2));
            // The name is the one written by UPDATE_TATTRIB_BO, not the block's own name.
            Assert.Equal("Сборка узла", ReadBD.TAKE_ATTRIB_BO(Cs, operation).propNAME_BO);
        }

        /// <summary>
        /// One attribute type, CL_ATTR_EVENT_INPUT, serves input events, sub-processes and the
        /// input and output events of sub-processes. The sync block has its own type.
        /// </summary>
        [Fact]
        public void EventSubprocessAndSyncAttributesAreWrittenAndReadBack()
        {
            long process = NewProcess();
            long input = AddBo(process, 4, "Вход"), sub = AddBo(process, 10, "Подпроцесс"),
                 subIn = AddBo(process, 11, "Вход подпроцесса"), subOut = AddBo(process, 12, "Выход подпроцесса"),
                 sync = AddBo(process, 13, "Синхронизатор");

            // Every field is derived from the name. "Заявка получена" has 15 characters, which
            // gives short name "Зая", code "E15" and number 15.
            Func<long, string, CL_ATTR_EVENT_INPUT> attr = (id, name) => new CL_ATTR_EVENT_INPUT { propID_BO = id,
                propNAME_BO = name, propSHORT_NAME_BO = name.Substring(0, 3), propKOD_BO = "E" + name.Length,
                propNUMBER_OPERATION = name.Length, propDESCRIPTION = "Описание: " + name };
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_EVENT_INPUT(Cs, attr(input, "Заявка получена")));
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_SUBPROCESS(Cs, attr(sub, "Разбор заявки")));
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_EVENT_INPUT_SUBPROCESS(Cs, attr(subIn, "Начало разбора")));
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_EVENT_OUT_SUBPROCESS(Cs, attr(subOut, "Конец разбора")));
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_SYNC(Cs, new CL_ATTR_SYNC { propID_BO = sync, propNAME_BO = "Ожидание ответа",
                propSHORT_NAME_BO = "Ожид", propKOD_BO = "SY", propNUMBER_OPERATION = 8, propDESCRIPTION = "Ждёт обоих" }));

            // Joining the fields with "|" lets each read back be checked in one line, with the id
            // 0 first.
            Func<CL_ATTR_EVENT_INPUT, string> text = a => string.Join("|", a.propID_BO, a.propNAME_BO, a.propSHORT_NAME_BO,
                a.propKOD_BO, a.propNUMBER_OPERATION, a.propDESCRIPTION);
            Assert.Equal("0|Заявка получена|Зая|E15|15|Описание: Заявка получена", text(ReadBD.TAKE_ATTRIB_EVENT_INPUT(Cs, input)));
            Assert.Equal("0|Разбор заявки|Раз|E13|13|Описание: Разбор заявки", text(ReadBD.TAKE_ATTRIB_SUBPROCESS(Cs, sub)));
            Assert.Equal("0|Начало разбора|Нач|E14|14|Описание: Начало разбора", text(ReadBD.TAKE_ATTRIB_EVENT_INPUT_SUBPROCESS(Cs, subIn)));
            Assert.Equal("0|Конец разбора|Кон|E13|13|Описание: Конец разбора", text(ReadBD.TAKE_ATTRIB_EVENT_OUTPUT_SUBPROCESS(Cs, subOut)));
            // Only the fields written are compared here; the sync's id is not checked.
            CL_ATTR_SYNC s = ReadBD.TAKE_ATTRIB_SYNC(Cs, sync);
            Assert.Equal("Ожидание ответа|Ожид|SY|8|Ждёт обоих",
                string.Join("|", s.propNAME_BO, s.propSHORT_NAME_BO, s.propKOD_BO, s.propNUMBER_OPERATION, s.propDESCRIPTION));
            // an input event is not a sub-process's input event
            Assert.Null(ReadBD.TAKE_ATTRIB_EVENT_INPUT_SUBPROCESS(Cs, input).propNAME_BO);
        }

        /// <summary>
        /// Each of these four event kinds has its own writer, reader and attribute type.
        /// </summary>
        [Fact]
        public void EventAttributesByKindAreWrittenAndReadBack()
        {
            long process = NewProcess();
            long middle = AddBo(process, 8, "Промежуточное"), output = AddBo(process, 6, "Выход"),
                 timed = AddBo(process, 5, "Вход по времени"), outTime = AddBo(process, 7, "Выход по времени");
            // The term must come back both as a DateTime and in text as dd.MM.yyyy HH:mm.
            var term = new DateTime(2025, 3, 5, 14, 30, 0);

            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_EVENT_MIDDLE(Cs, new CL_ATTR_EVENT_MIDDLE { propID_BO = middle,
                propNAME_BO = "Ответ поставщика", propSHORT_NAME_BO = "Ответ", propKOD_BO = "M1", propDELAY_MAX = Min(40), propDELAY_MIN = Min(15) }));
            // The middle event is written with only names, code and delays, and only those are
            // compared.
            CL_ATTR_EVENT_MIDDLE m = ReadBD.TAKE_ATTRIB_EVENT_MIDDLE(Cs, middle);
            Assert.Equal(new object[] { "Ответ поставщика", "Ответ", "M1", Min(40), Min(15) },
                new object[] { m.propNAME_BO, m.propSHORT_NAME_BO, m.propKOD_BO, m.propDELAY_MAX, m.propDELAY_MIN });

            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_EVENT_OUTPUT(Cs, new CL_ATTR_EVENT_OUTPUT { propID_BO = output,
                propNAME_BO = "Заявка закрыта", propSHORT_NAME_BO = "Закрыта", propKOD_BO = "O1", propDELAY_MAX = Min(20),
                propDELAY_MIN = Min(5), propNUMBER_OPERATION = 9, propDESCRIPTION = "Итог" }));
            CL_ATTR_EVENT_OUTPUT o = ReadBD.TAKE_ATTRIB_EVENT_OUTPUT(Cs, output);
            Assert.Equal(new object[] { "Заявка закрыта", "Закрыта", "O1", Min(20), Min(5), 9, "Итог" },
                new object[] { o.propNAME_BO, o.propSHORT_NAME_BO, o.propKOD_BO, o.propDELAY_MAX, o.propDELAY_MIN,
                    o.propNUMBER_OPERATION, o.propDESCRIPTION });

            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_EVENT_TIME(Cs, new CL_ATTR_EVENT_TIME { propID_BO = timed,
                propNAME_BO = "Начало смены", propSHORT_NAME_BO = "Смена", propKOD_BO = "T1", propNUMBER_OPERATION = 2, propDESCRIPTION = "В 8:00" }));
            // The time input event has no delays, only the common fields.
            CL_ATTR_EVENT_TIME t = ReadBD.TAKE_ATTRIB_EVENT_TIME(Cs, timed);
            Assert.Equal("Начало смены|Смена|T1|2|В 8:00",
                string.Join("|", t.propNAME_BO, t.propSHORT_NAME_BO, t.propKOD_BO, t.propNUMBER_OPERATION, t.propDESCRIPTION));

            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_EVENT_OUT_TIME(Cs, new CL_ATTR_EVENT_OUT_TIME { propID_BO = outTime,
                propNAME_BO = "Отчёт сдан", propSHORT_NAME_BO = "Отчёт", propKOD_BO = "OT", propNUMBER_OPERATION = 11,
                propDESCRIPTION = "К сроку", propTYPE_DELAY = 1, propTERM = term, propDELAY_MAX = Min(20), propDELAY_MIN = Min(10) }));
            // This reader is named TAKE_ATTR_, not TAKE_ATTRIB_ like the others.
            CL_ATTR_EVENT_OUT_TIME ot = ReadBD.TAKE_ATTR_EVENT_OUT_TIME(Cs, outTime);
            Assert.Equal(new object[] { 0L, "Отчёт сдан", "Отчёт", "OT", 11, "К сроку", 1, term, Min(20), Min(10) },
                new object[] { ot.propID_BO, ot.propNAME_BO, ot.propSHORT_NAME_BO, ot.propKOD_BO, ot.propNUMBER_OPERATION,
                    ot.propDESCRIPTION, ot.propTYPE_DELAY, ot.propTERM, ot.propDELAY_MAX, ot.propDELAY_MIN });
            // min-max-type-term, in minutes and in seconds
            Assert.Equal("10-20-1-05.03.2025 14:30", ReadBD.TAKE_ATTR_EVENT_OUT_TIME_DELAY(Cs, outTime, 2));
            // On scale 1 the delays are in seconds, 10 minutes making 600 and 20 making 1200. The
            // type and the term are the same on both scales.
            Assert.Equal("600-1200-1-05.03.2025 14:30", ReadBD.TAKE_ATTR_EVENT_OUT_TIME_DELAY(Cs, outTime, 1));
        }

        /// <summary>
        /// This test covers four more kinds, and the queue block refers to a role by id.
        /// </summary>
        [Fact]
        public void DecisionLoopQueueAndZeroBlockAttributesAreWrittenAndReadBack()
        {
            long process = NewProcess();
            long decision = AddBo(process, 2, "Условие"), loop = AddBo(process, 14, "Цикл"),
                 queue = AddBo(process, 17, "Очередь"), zero = AddBo(process, 16, "Нуль"), role = NewId();

            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_IF(Cs, new CL_ATTR_IF { propID_BO = decision, propNAME_BO = "Заявка полная?",
                propSHORT_NAME_BO = "Полная?", propKOD_BO = "IF1", propNUMBER_OPERATION = 5, propDESCRIPTION = "Все поля",
                propMIN_TIME = Min(2), propMAX_TIME = Min(6), propPROBABILITY_YES = 70 }));
            CL_ATTR_IF d = ReadBD.TAKE_ATTRIB_IF(Cs, decision);
            Assert.Equal(new object[] { "Заявка полная?", "Полная?", "IF1", 5, "Все поля", Min(2), Min(6), 70 },
                new object[] { d.propNAME_BO, d.propSHORT_NAME_BO, d.propKOD_BO, d.propNUMBER_OPERATION, d.propDESCRIPTION,
                    d.propMIN_TIME, d.propMAX_TIME, d.propPROBABILITY_YES });
            // The decision's time string is min-max-probability. On scale 1 below, 2 and 6 minutes
            // become 120 and 360 seconds, and the probability of 70 stays as it is.
            Assert.Equal("2-6-70", ReadBD.TAKE_ATTRIB_IF_TIME(Cs, decision, 2));
            Assert.Equal("120-360-70", ReadBD.TAKE_ATTRIB_IF_TIME(Cs, decision, 1));

            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_LOOP(Cs, new CL_ATTR_LOOP { propID_BO = loop, propNAME_BO = "Повтор звонка",
                propSHORT_NAME_BO = "Повтор", propKOD_BO = "L1", propNUMBER_OPERATION = 6, propDESCRIPTION = "До ответа",
                propNAME_PARAM = "Попытки", propVALUE_PARAM = 3 }));
            CL_ATTR_LOOP l = ReadBD.TAKE_ATTRIB_LOOP(Cs, loop);
            Assert.Equal("Повтор звонка|Повтор|L1|6|До ответа|Попытки|3", string.Join("|", l.propNAME_BO, l.propSHORT_NAME_BO,
                l.propKOD_BO, l.propNUMBER_OPERATION, l.propDESCRIPTION, l.propNAME_PARAM, l.propVALUE_PARAM));

            // The role is a bare NewId with no row behind it, and it must come back unchanged
            // along with the queue bounds 10 and 2.
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_IF_QUEUE(Cs, new Cl_ATTR_IF_QUEUE { propID_BO = queue, propNAME_BO = "Очередь велика?",
                propSHORT_NAME_BO = "Очередь", propKOD_BO = "Q1", propNUMBER_OPERATION = 7, propDESCRIPTION = "Длина очереди",
                propID_ROLE = role, propMAX_VALUE_QUEUE = 10, propMIN_VALUE_QUEUE = 2 }));
            Cl_ATTR_IF_QUEUE q = ReadBD.TAKE_ATTRIB_IF_QUEUE(Cs, queue);
            Assert.Equal(string.Join("|", "Очередь велика?", "Очередь", "Q1", 7, "Длина очереди", role, 10, 2),
                string.Join("|", q.propNAME_BO, q.propSHORT_NAME_BO, q.propKOD_BO, q.propNUMBER_OPERATION, q.propDESCRIPTION,
                    q.propID_ROLE, q.propMAX_VALUE_QUEUE, q.propMIN_VALUE_QUEUE));

            // The zero block is written with only a name and a code, and it reads back with id 0.
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_ZERO_BLOCK(Cs, new CL_ATTRIB_ZERO_BLOCK { propID_BO = zero, propNAME_BO = "Слияние потоков", propKOD_BO = "Z0" }));
            CL_ATTRIB_ZERO_BLOCK z = ReadBD.TAKE_ATTRIB_ZERO_BLOCK(Cs, zero);
            Assert.Equal("0|Слияние потоков|Z0", string.Join("|", z.propID_BO, z.propNAME_BO, z.propKOD_BO));
        }

        /// <summary>
        /// The day-scale writer and reader each take the same attribute type as the ordinary ones.
        /// </summary>
        [Fact]
        public void DayAttributesAreWrittenAndReadOnBothScales()
        {
            long process = NewProcess();
            long operation = AddBo(process, 1, "Поставка"), decision = AddBo(process, 3, "Принять?"),
                 bunker = AddBo(process, 9, "Склад"), output = AddBo(process, 6, "Доставлено"), outTime = AddBo(process, 7, "К сроку");
            // twoDays is 2 days and 3 hours, which is 51 hours and more than a day. day is exactly
            // 24 hours.
            TimeSpan twoDays = new TimeSpan(2, 3, 0, 0), day = TimeSpan.FromDays(1);
            var term = new DateTime(2025, 4, 1, 9, 0, 0);

            // The day writer must keep spans of a day and more, and the reader after it must give
            // them back exactly.
            Assert.Equal(0, Cl_OBMEN_DAY.UPDATE_TATTRIB_BO_DAY(Cs, new CL_ATTR_BO { propID_BO = operation, propNAME_BO = "Поставка",
                propSHORT_NAME_BO = "Пост", propKOD_BO = "D1", propNUMBER_OPERATION = 1, propDESCRIPTION = "Дни",
                propMIN_TIME = day, propMAX_TIME = twoDays }));
            CL_ATTR_BO bo = Cl_OBMEN_DAY.TAKE_ATTRIB_BO_DAY(Cs, operation);
            Assert.Equal(new object[] { 0L, "Поставка", "Пост", "D1", 1, "Дни", day, twoDays },
                new object[] { bo.propID_BO, bo.propNAME_BO, bo.propSHORT_NAME_BO, bo.propKOD_BO, bo.propNUMBER_OPERATION,
                    bo.propDESCRIPTION, bo.propMIN_TIME, bo.propMAX_TIME });
            // one duration on both scales: under a day the ordinary reader gives it as it is
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_BO(Cs, new CL_ATTR_BO { propID_BO = operation, propNAME_BO = "Поставка",
                propSHORT_NAME_BO = "Пост", propKOD_BO = "D1", propNUMBER_OPERATION = 1, propDESCRIPTION = "Дни",
                propMIN_TIME = Min(90), propMAX_TIME = Min(600) }));
            // 600 minutes is 10 hours, and the day reader must return it unchanged after the
            // ordinary writer stored it.
            Assert.Equal(Min(600), Cl_OBMEN_DAY.TAKE_ATTRIB_BO_DAY(Cs, operation).propMAX_TIME);

            // Here the minimum is under a day and the maximum is over a day, and both must survive
            // one write and one read.
            Assert.Equal(0, Cl_OBMEN_DAY.UPDATE_TATTRIB_IF_DAY(Cs, new CL_ATTR_IF { propID_BO = decision, propNAME_BO = "Принять?",
                propSHORT_NAME_BO = "Принять", propKOD_BO = "D2", propNUMBER_OPERATION = 2, propDESCRIPTION = "Приёмка",
                propMIN_TIME = Min(30), propMAX_TIME = twoDays, propPROBABILITY_YES = 90 }));
            CL_ATTR_IF d = Cl_OBMEN_DAY.TAKE_ATTRIB_IF_DAY(Cs, decision);
            Assert.Equal(new object[] { "Принять", Min(30), twoDays, 90 },
                new object[] { d.propSHORT_NAME_BO, d.propMIN_TIME, d.propMAX_TIME, d.propPROBABILITY_YES });

            Assert.Equal(0, Cl_OBMEN_DAY.UPDATE_TATTRIB_BUNKER_DAY(Cs, new CL_ATTR_BUNKER { propID_BO = bunker, propNAME_BO = "Склад",
                propSHORT_NAME_BO = "Скл", propKOD_BO = "D3", propNUMBER_OPERATION = 3, propDESCRIPTION = "Партии",
                propMIN_TIME = day, propMAX_TIME = twoDays, propNUMBER_ORDER_COLLECT = 5 }));
            CL_ATTR_BUNKER b = Cl_OBMEN_DAY.TAKE_ATTRIB_BUNKER_DAY(Cs, bunker);
            Assert.Equal(new object[] { "D3", day, twoDays, 5 }, new object[] { b.propKOD_BO, b.propMIN_TIME, b.propMAX_TIME, b.propNUMBER_ORDER_COLLECT });

            Assert.Equal(0, Cl_OBMEN_DAY.UPDATE_TATTRIB_EVENT_OUTPUT_DAY(Cs, new CL_ATTR_EVENT_OUTPUT { propID_BO = output,
                propNAME_BO = "Доставлено", propSHORT_NAME_BO = "Дост", propKOD_BO = "D4", propDELAY_MIN = Min(45),
                propDELAY_MAX = twoDays, propNUMBER_OPERATION = 4, propDESCRIPTION = "Курьер" }));
            CL_ATTR_EVENT_OUTPUT o = Cl_OBMEN_DAY.TAKE_ATTRIB_EVENT_OUTPUT_DAY(Cs, output);
            Assert.Equal(new object[] { "Дост", Min(45), twoDays, 4, "Курьер" },
                new object[] { o.propSHORT_NAME_BO, o.propDELAY_MIN, o.propDELAY_MAX, o.propNUMBER_OPERATION, o.propDESCRIPTION });
            // The ordinary reader reads the 45-minute delay written by the day writer, so under a
            // day the two scales store it alike.
            Assert.Equal(Min(45), ReadBD.TAKE_ATTRIB_EVENT_OUTPUT(Cs, output).propDELAY_MIN);

            // Type 0 is written here, where the minute-scale test used 1, and the term must come
            // back as given.
            Assert.Equal(0, Cl_OBMEN_DAY.UPDATE_TATTRIB_EVENT_OUT_TIME_DAY(Cs, new CL_ATTR_EVENT_OUT_TIME { propID_BO = outTime,
                propNAME_BO = "К сроку", propSHORT_NAME_BO = "Срок", propKOD_BO = "D5", propNUMBER_OPERATION = 5,
                propDESCRIPTION = "До 1 апреля", propTYPE_DELAY = 0, propTERM = term, propDELAY_MIN = day, propDELAY_MAX = twoDays }));
            CL_ATTR_EVENT_OUT_TIME ot = Cl_OBMEN_DAY.TAKE_ATTR_EVENT_OUT_TIME_DAY(Cs, outTime);
            Assert.Equal(new object[] { "Срок", "До 1 апреля", 0, term, day, twoDays },
                new object[] { ot.propSHORT_NAME_BO, ot.propDESCRIPTION, ot.propTYPE_DELAY, ot.propTERM, ot.propDELAY_MIN, ot.propDELAY_MAX });
        }

        [Fact]
        public void ProductVersionIsTheLatestWritten()
        {
            // Putting the id into both version names and both timestamps keeps these rows apart
            // from those of other runs.
            long id = NewId();
            // no job writes the versions: the installation does
            Db.Scalar("INSERT INTO T_VERSION (NAME_VERSION, DATE_VERSION) VALUES (@old, @d1), (@new, @d2)",
                "@old", "АСБМ " + id + ".0", "@d1", new DateTime(2100, 1, 1).AddSeconds(id),
                "@new", "АСБМ " + id + ".1", "@d2", new DateTime(2100, 1, 1).AddSeconds(id + 1));
            // The .1 row is one second later than the .0 row, so the reader must pick the version
            // by its date.
            Assert.Equal("АСБМ " + id + ".1", Cl_OBMEN_DAY.GetNameVERSION(Cs));
        }

        /// <summary>
        /// The input graph is written as XML and read back into a WebForms TreeView.
        /// </summary>
        [Fact]
        public void NodeIsAddedToInputGraph()
        {
            long root = NewId(), branch = NewId(), node = NewId();
            // The graph has a root "Элементы" with one branch "Документы", and each vroot element
            // carries its id in the id attribute.
            ClWriteRootClass.WriteGraphInput(Cs, 1, new XElement("vroot", new XAttribute("Name", "Элементы"), new XAttribute("id", root),
                new XElement("vroot", new XAttribute("Name", "Документы"), new XAttribute("id", branch))).ToString());

            Assert.Equal(0L, WriteBD.ADD_NODE_TO_GRAPH(Cs, node + "\u0001" + "Счёт" + "\u0001" + branch));

            var tree = new System.Web.UI.WebControls.TreeView();
            // The tree is passed by ref and filled by ReadRoot_To_TreeView.
            new Cl_GraphForInput(ref tree, Cs).ReadRoot_To_TreeView();
            // Nodes[0] is the root and its first child is the branch whose id was given as the
            // parent of the new node.
            var documents = tree.Nodes[0].ChildNodes[0];
            Assert.Equal(branch.ToString(), documents.Value);
            var added = documents.ChildNodes.Cast<System.Web.UI.WebControls.TreeNode>().Single();
            // The new node is the branch's only child. Its Value is its id and its Text is its
            // name with " - " before it.
            Assert.Equal(new[] { node.ToString(), " - Счёт" }, new[] { added.Value, added.Text });
        }

        /// <summary>
        /// Each id here comes from NewId and has no block behind it.
        /// </summary>
        [Fact]
        public void AttributesOfMissingBlockAreRefusedAndNothingIsRead()
        {
            long missing = NewId();
            // Each of these writers returns 1 for an unknown block.
            Assert.Equal(1, WriteBD.UPDATE_TATTRIB_IF(Cs, new CL_ATTR_IF { propID_BO = missing, propNAME_BO = "Нет", propSHORT_NAME_BO = "Нет",
                propKOD_BO = "X", propNUMBER_OPERATION = 1, propDESCRIPTION = "Нет", propPROBABILITY_YES = 50 }));
            Assert.Equal(1, WriteBD.UPDATE_TATTRIB_BO_FOR_ID_INPUT(Cs, missing, NewId(), "Корпус"));
            Assert.Equal(1, Cl_OBMEN_DAY.UPDATE_TATTRIB_EVENT_OUTPUT_DAY(Cs, new CL_ATTR_EVENT_OUTPUT { propID_BO = missing,
                propNAME_BO = "Нет", propSHORT_NAME_BO = "Нет", propKOD_BO = "X", propNUMBER_OPERATION = 1, propDESCRIPTION = "Нет" }));

            // no row: the readers give their "nothing" forms
            Assert.Equal("", ReadBD.TAKE_ATTRIB_IF_TIME(Cs, missing, 1));
            // For the object readers, "nothing" means an object with a null name.
            Assert.Null(ReadBD.TAKE_ATTRIB_IF(Cs, missing).propNAME_BO);
            Assert.Null(Cl_OBMEN_DAY.TAKE_ATTRIB_EVENT_OUTPUT_DAY(Cs, missing).propNAME_BO);
            // The out-time delay string still ends with a term part, so only its "0-0-0-" start is
            // checked.
            Assert.StartsWith("0-0-0-", ReadBD.TAKE_ATTR_EVENT_OUT_TIME_DELAY(Cs, missing, 1));
        }

        /// <summary>
        /// The test renames a block, rewrites its process and then drops the block's attributes.
        /// </summary>
        [Fact]
        public void BlockIsRenamedAndItsAttributesDropped()
        {
            long process = NewProcess();
            long operation = AddBo(process, 1, "Звонок");
            Assert.Equal(0, WriteBD.UPDATE_TATTRIB_BO(Cs, new CL_ATTR_BO { propID_BO = operation, propNAME_BO = "Звонок",
                propSHORT_NAME_BO = "Зв", propKOD_BO = "C1", propNUMBER_OPERATION = 1, propDESCRIPTION = "Клиенту",
                propMIN_TIME = Min(1), propMAX_TIME = Min(3) }));

            // The rename reaches the attribute name that the reader returns. An unknown block
            // gives 1, as the next call shows.
            Assert.Equal(0, WriteBD.RewriteAttrOperation(Cs, operation, "Звонок клиенту"));
            Assert.Equal("Звонок клиенту", ReadBD.TAKE_ATTRIB_BO(Cs, operation).propNAME_BO);
            Assert.Equal(1, WriteBD.RewriteAttrOperation(Cs, NewId(), "Нет такого"));
            // RewriteAttrProc rewrites the process row in T_BP. CONCAT_WS checks all five fields
            // at once.
            Assert.Equal(0, WriteBD.RewriteAttrProc(Cs, new clPROCEDURE { propID_BP = process, propNAME_BP = "Обзвон",
                propFULL_NAME_BP = "Обзвон клиентов", propPRIORITY = 2, propDESCRIPTION = "По списку", propTYPE_BP = 1 }));
            Assert.Equal("Обзвон|Обзвон клиентов|2|По списку|1",
                Db.Scalar("SELECT CONCAT_WS('|', NAME_BP, FULL_NAME_BP, PRIORITY, DESCRIPTION, TYPE_BP) FROM T_BP WHERE ID_BP = @id", "@id", process));

            // The return value of the delete is not checked, only what the readers give
            // afterwards.
            WriteBD.DELETE_ATTR_OPERATION(Cs, operation);
            Assert.Null(ReadBD.TAKE_ATTRIB_BO(Cs, operation).propNAME_BO);
            // After the delete the operation's time string is "0-0", while the decision reader
            // gave "" for a block with no row.
            Assert.Equal("0-0", ReadBD.TAKE_ATTRIB_BO_TIME(Cs, operation, 2));
        }
    }
}
