/*
 * Tests the check list of events against the database through the library's static calls. Each
 * test builds posts, processes and their events with the shared Make helpers, then writes records
 * into the event register. It reads them back through the post's list (Table1) and one user's list
 * (Table2). The user-state tests rely on an order: INSERT_USER_STATE_FOR_CHECKLIST must run before
 * a state can be updated or read, and the register calls then move that state as the user takes,
 * pauses, resumes and loses an event.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GaldaZa;
using Xunit;
using static Tests.Make;

namespace Tests
{
    // The check list of events: the event register, its state transitions, the users' states and the lists
    public class CheckListTests
    {
        private static readonly string Cs = Db.ConnectionString;

        // a person on the post who is a user (id_user = id_person); gives the user's id
        private static long NewUser(long post, string family, string login)
        {
            long person = NewId();
            // The person id doubles as the user id, so the returned value is what the user-state
            // and list calls take as the user; every user made here gets the same password and
            // date.
            WriteUser(person, family, login, "pw", new DateTime(2030, 1, 1), post);
            return person;
        }

        /// <summary>
        /// The post's own list: records still shown for the post and taken by no user; a record
        /// taken by a user or withdrawn with PRIZ_TABLE 0 drops out of it.
        /// </summary>
        private static List<Cl_Row_Event_Check_for_Table> Table1(long post)
        {
            return new Cl_Roll_Event_Check_for_Table(Cs).ReadRollEvent_Check_for_Table(post);
        }

        /// <summary>
        /// One user's list on the post; a record shows here once the user has taken it or when it
        /// was inserted with that user.
        /// </summary>
        private static List<Cl_Row_Event_Check_for_Table> Table2(long post, long user)
        {
            return new Cl_Roll_Event_Check_for_Table2(Cs).ReadRollEvent_Check_for_Table2(post, user);
        }

        [Fact]
        public void EventsOfPostsProcessesAreListedForCheckList()
        {
            long post = NewPost("Бухгалтер");
            // Priorities 1 and 5, so the read below can show the higher-priority process's event
            // first.
            long low = NewProc("Сверка", post, 1), high = NewProc("Платеж", post, 5);
            long inLow = AddBo(low, 4, "Акт пришел");
            long inHigh = AddBo(high, 5, "Счет пришел");
            AddBo(high, 6, "Счет оплачен");
            AddBo(high, 1, "Проверить");

            // Only the input events (kinds 4 and 5) are listed; the operation (1) and the output
            // (6) are not.
            List<Cl_Row_Event_Check> rows = new Cl_Roll_Event_Check(Cs).ReadRollEvent_Check(post);
            Assert.Equal(new[] { inHigh, inLow }, rows.Select(r => r.propID_EVENT));
            Assert.Equal("Счет пришел", rows[0].propNAME_EVENT);
            Assert.Equal("Платеж", rows[0].propNAME_BP);
            Assert.Equal(5, rows[0].propPRIORITY);
            // A post without processes yields an empty list, not an error.
            Assert.Empty(new Cl_Roll_Event_Check(Cs).ReadRollEvent_Check(NewPost("Пустая")));
        }

        [Fact]
        public void EventIsRegisteredInPostsListAndLeavesIt()
        {
            long post = NewPost("Кассир");
            long bp = NewProc("Выдача", post, 3);
            long input = AddBo(bp, 4, "Заявка");

            // The same input event is registered twice: once through the call that takes string
            // ids (token T1), once through the direct insert with user 0 (token T2). Both records
            // then show in the post's list.
            Assert.Equal(0, Obmen_Check_List.NEW_WRITE_TREG_EVENT(Cs, post.ToString(), bp.ToString(), input.ToString(), "T1"));
            Assert.Equal(0, Obmen_Check_List.INSERT_TREG_EVENT(Cs, post, 0, input, "T2", 1, 0, 1, 0));
            List<Cl_Row_Event_Check_for_Table> rows = Table1(post);
            Assert.Equal(2, rows.Count);
            Assert.All(rows, r => Assert.Equal("Заявка", r.propNAME_EVENT));
            Assert.All(rows, r => Assert.Equal("Выдача", r.propNAME_BP));
            Assert.All(rows, r => Assert.Equal(3, r.propPRIORITY));
            // Here rows[0] is the record written first, the one with T1.
            Assert.Equal("T1", Obmen_Check_List.VIB_TOKEN(Cs, rows[0].propID_AUX));

            // a record taken out of the post's list (PRIZ_TABLE 0) is no longer shown
            Assert.Equal(0, Obmen_Check_List.UPDATA_TREG_EVENT(Cs, rows[0].propID_AUX, 0));
            Assert.Equal(new[] { rows[1].propID_AUX }, Table1(post).Select(r => r.propID_AUX));
            // An id with no record gives 1 instead of 0.
            Assert.Equal(1, Obmen_Check_List.UPDATA_TREG_EVENT(Cs, rows[1].propID_AUX + 1000000, 0));
        }

        [Fact]
        public void RegisterRefusesWhatIsNoEventOfPost()
        {
            long post = NewPost("Кладовщик");
            long bp = NewProc("Приемка", post, 0);
            long operation = AddBo(bp, 1, "Разгрузить");
            long input = AddBo(bp, 4, "Машина пришла");

            // The insert checks its input and its code says which check failed: an operation (kind
            // 1) gives 1, a post that does not exist gives 2.
            Assert.Equal(1, Obmen_Check_List.INSERT_TREG_EVENT(Cs, post, 0, operation, "T", 1, 0, 1, 0));
            Assert.Equal(2, Obmen_Check_List.INSERT_TREG_EVENT(Cs, post + 1000000, 0, input, "T", 1, 0, 1, 0));
            // a launch with no process chosen writes nothing
            Assert.Equal(0, Obmen_Check_List.NEW_WRITE_TREG_EVENT(Cs, post.ToString(), "0", input.ToString(), "T"));
            // Neither refused insert nor the launch without a process left a record.
            Assert.Empty(Table1(post));
        }

        [Fact]
        public void RegisterIsEmptied()
        {
            long post = NewPost("Охранник");
            long bp = NewProc("Обход", post, 0);
            long input = AddBo(bp, 4, "Смена");
            Assert.Equal(0, Obmen_Check_List.NEW_WRITE_TREG_EVENT(Cs, post.ToString(), bp.ToString(), input.ToString(), "T"));

            // The whole table is emptied, not only this post's records, as the COUNT(*) over all
            // of TREG_EVENT checks.
            Obmen_Check_List.TRUNCATE_TREG_EVENT(Cs);
            Assert.Empty(Table1(post));
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM TREG_EVENT")));
        }

        [Fact]
        public void EventIsRewrittenToUserPausedResumedAndGivenAway()
        {
            long post = NewPost("Диспетчер");
            long user = NewUser(post, "Сидоров", "chk" + NewId());
            long bp = NewProc("Вызов", post, 2);
            long input = AddBo(bp, 4, "Звонок");
            // The state row has to exist before the register calls can move it.
            Assert.Equal(0, Obmen_Check_List.INSERT_USER_STATE_FOR_CHECKLIST(Cs, user));
            Assert.Equal(0, Obmen_Check_List.NEW_WRITE_TREG_EVENT(Cs, post.ToString(), bp.ToString(), input.ToString(), "T7"));
            // Exactly one record is expected; its id is what the user takes.
            long aux = Table1(post).Single().propID_AUX;

            // the user takes the event: it leaves the post's list for the user's, the user may rewrite it
            Assert.Equal(0, Obmen_Check_List.REWRITE_TREG_EVENT(Cs, aux, user));
            Assert.Empty(Table1(post));
            Cl_Row_Event_Check_for_Table mine = Table2(post, user).Single();
            Assert.Equal("Звонок", mine.propNAME_EVENT);
            Assert.Equal("T7", Obmen_Check_List.VIB_TOKEN(Cs, mine.propID_AUX));
            // The state reads as three '='-joined parts; taking an event gives 1=0=0.
            Assert.Equal("1=0=0", Obmen_Check_List.READ_USER_STATE_FOR_CHECKLIST(Cs, user));

            // a pause with its reason, then the work goes on: each a new record in the user's list
            Assert.Equal(0, Obmen_Check_List.WRITE_STOP_TREG_EVENT(Cs, mine.propID_AUX, 3));
            // Pausing writes a new record with a larger id rather than editing the old one, so the
            // id is read again from the list before the next step. The pause reason 3 shows as the
            // third part of the state.
            long paused = Table2(post, user).Single().propID_AUX;
            Assert.True(paused > mine.propID_AUX);
            Assert.Equal("0=0=3", Obmen_Check_List.READ_USER_STATE_FOR_CHECKLIST(Cs, user));
            Assert.Equal(0, Obmen_Check_List.WRITE_GO_TREG_EVENT(Cs, paused));
            long resumed = Table2(post, user).Single().propID_AUX;
            Assert.True(resumed > paused);
            Assert.Equal("1=0=0", Obmen_Check_List.READ_USER_STATE_FOR_CHECKLIST(Cs, user));

            // the priority rewrite takes the event from the user, who is free again
            Assert.Equal(0, Obmen_Check_List.PRIOR_WRITE_TREG_EVENT(Cs, resumed));
            // The priority rewrite leaves the user's list empty, and the state reads 0=1=0, as it
            // does after a fresh login.
            Assert.Empty(Table2(post, user));
            Assert.Equal("0=1=0", Obmen_Check_List.READ_USER_STATE_FOR_CHECKLIST(Cs, user));
        }

        [Fact]
        public void FieldsOfRegisterRecordAreRead()
        {
            long post = NewPost("Курьер");
            long user = NewUser(post, "Орлов", "chk" + NewId());
            long bp = NewProc("Доставка", post, 0);
            long input = AddBo(bp, 5, "Посылка");
            Assert.Equal(0, Obmen_Check_List.INSERT_USER_STATE_FOR_CHECKLIST(Cs, user));
            // Inserting with the user set puts the record straight into that user's list.
            Assert.Equal(0, Obmen_Check_List.INSERT_TREG_EVENT(Cs, post, user, input, "K9", 2, 0, 2, 0));
            long aux = Table2(post, user).Single().propID_AUX;

            // The process is found through the record's event.
            Assert.Equal(bp, Obmen_Check_List.VIB_ID_PROC(Cs, aux));
            Assert.Equal("K9", Obmen_Check_List.VIB_TOKEN(Cs, aux));
            // The answer is '#'-joined: the write time, then the parts 0 and 1.
            string[] sost = Obmen_Check_List.VIB_SOST(Cs, aux).Split('#');
            Assert.Equal(new[] { "0", "1" }, sost.Skip(1));
            // The time comes as text in the current culture, e.g. day, full month name, year, a
            // bar, then hours and minutes, so it is parsed back with the same culture.
            DateTime written = DateTime.ParseExact(sost[0], "dd MMMM yyyy | HH:mm", CultureInfo.CurrentCulture);
            // A day's leeway either side of now, since the text holds only minutes.
            Assert.True(Math.Abs((written - DateTime.Now).TotalHours) < 24);
        }

        [Fact]
        public void InputAndOutputEventsOfProcessAreListed()
        {
            string tag = NewId().ToString();
            long post1 = NewPost("Менеджер"), post2 = NewPost("Бухгалтерия " + tag);
            long sale = NewProc("Продажа", post1, 0), pay = NewProc("Оплата", post2, 0);
            long order = AddBo(sale, 4, "Заказ " + tag);
            long invoice = AddBo(sale, 6, "Счет " + tag);
            // The input event shares the name of the sale's output event.
            long invoiceIn = AddBo(pay, 5, "Счет " + tag);
            AddBo(pay, 7, "Оплачено " + tag);

            // Format name:id; the output event of kind 6 is not listed.
            Assert.Equal("Заказ " + tag + ":" + order, Obmen_Check_List.StringListInputEventReg(Cs, sale.ToString()));
            // an output event with the post, process and input event that it launches; one that launches none
            string next = "Бухгалтерия " + tag + "#Счет " + tag + "#" + post2 + "#" + pay + "#" + invoiceIn;
            // Five '#'-joined parts: post name, event name, post id, process id, input event id.
            // With no follower, the name and all three ids are 0.
            Assert.Equal(next, Obmen_Check_List.StringListOutputEventReg(Cs, sale.ToString()));
            Assert.Equal("0#Оплачено " + tag + "#0#0#0", Obmen_Check_List.StringListOutputEventReg(Cs, pay.ToString()));
            // the augmented line adds the post's waiting events
            Assert.Equal(next + "#0", Obmen_Check_List.StringList_Output_Input_Event_Augment(Cs, "Счет " + tag));
            Obmen_Check_List.NEW_WRITE_TREG_EVENT(Cs, post2.ToString(), pay.ToString(), invoiceIn.ToString(), "T");
            // The last part goes from 0 to 1 once one record waits in the post's list.
            Assert.Equal(next + "#1", Obmen_Check_List.StringList_Output_Input_Event_Augment(Cs, "Счет " + tag));

            // the input events with the output event that feeds each
            Assert.Equal(invoice + ":Счет " + tag, ReadBD.StringListInputEvent(Cs, pay.ToString()));
            // "-" stands where no output event feeds the input.
            Assert.Equal("-:Заказ " + tag, ReadBD.StringListInputEvent(Cs, sale.ToString()));
        }

        [Fact]
        public void DropDownsListUsersOfPostAndPauseReasons()
        {
            long post = NewPost("Оператор");
            long first = NewUser(post, "Андреев", "chk" + NewId());
            long second = NewUser(post, "Борисов", "chk" + NewId());
            NewUser(NewPost("Другой"), "Васильев", "chk" + NewId());

            // A placeholder with id 0 comes first; the user on the other post is left out. Each
            // name is the family followed by the first and middle names that WriteUser gives every
            // user.
            List<Cl_RowNameId> users = Obmen_Check_List.RollUserForComboboxCheckList(Cs, post);
            Assert.Equal(new[] { "Выбор пользователей", "Андреев Иван Петрович", "Борисов Иван Петрович" },
                users.Select(u => u.propNameObj));
            Assert.Equal(new[] { 0, first, second }, users.Select(u => u.propIdObj));

            // The reasons are not made by the test: it expects Обед with id 2 to be in the
            // database already, after a placeholder with id 0.
            List<Cl_Name_Id> motives = Obmen_Check_List.ReadRollMotive(Cs);
            Assert.Equal("Выбор причины", motives[0].propNameObj);
            Assert.Equal(0, motives[0].propIdObj);
            Assert.Contains(motives, m => m.propNameObj == "Обед" && m.propIdObj == 2);
        }

        [Fact]
        public void UserStateIsSetAtLoginReadAndChanged()
        {
            string login = "chk" + NewId();
            long user = NewUser(NewPost("Монтажник"), "Глебов", login);
            Assert.Equal(user, Obmen_Check_List.GetCurrentRecUserCheckList(Cs, login));
            // An unknown login gives 0 rather than an error.
            Assert.Equal(0L, Obmen_Check_List.GetCurrentRecUserCheckList(Cs, login + "x"));

            // Updating before any state row exists gives 1.
            Assert.Equal(1, Obmen_Check_List.UPDATE_USER_STATE_FOR_CHECKLIST(Cs, user, 1, 0, 0));
            Assert.Equal(0, Obmen_Check_List.INSERT_USER_STATE_FOR_CHECKLIST(Cs, user));
            Assert.Equal("0=1=0", Obmen_Check_List.READ_USER_STATE_FOR_CHECKLIST(Cs, user));
            // The read returns the three update values in order: passing 0, 0, 4 reads back as
            // 0=0=4.
            Assert.Equal(0, Obmen_Check_List.UPDATE_USER_STATE_FOR_CHECKLIST(Cs, user, 0, 0, 4));
            Assert.Equal("0=0=4", Obmen_Check_List.READ_USER_STATE_FOR_CHECKLIST(Cs, user));
            // a new login starts the state afresh; no state for one who is no user
            Assert.Equal(0, Obmen_Check_List.INSERT_USER_STATE_FOR_CHECKLIST(Cs, user));
            Assert.Equal("0=1=0", Obmen_Check_List.READ_USER_STATE_FOR_CHECKLIST(Cs, user));
            // An id that is no user gets no state, and the call gives 1.
            Assert.Equal(1, Obmen_Check_List.INSERT_USER_STATE_FOR_CHECKLIST(Cs, user + 1000000));
        }
    }
}
