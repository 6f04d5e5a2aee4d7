/*
 * Reads list data stored as XML objects in SQL Server and turns it into typed lists for pages and
 * drop-downs. It also reads and prints an event log. Most list methods follow the same path. They
 * call ReadRollSysList for a master list of named entries, pick one entry by name with Single, and
 * resolve that entry's id through Cl_READ_PARAM.ViborParamInt into an object id. They then fetch
 * that object's XML through a stored procedure taking @parID_OBJECT. Child elements of the fetched
 * XML become list items, and named paramOb descendants are turned into text, integer or date
 * values by further Cl_READ_PARAM calls. The only shared state is the connection string, and each
 * method opens and closes its own SqlConnection for its queries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

using System.Data;             //основные объекты доступа к данным, таких как DataSet, DataTable и DataRelation. 
using System.Data.SqlClient;   //объекты доступа к данным для SQL-сервера Microsoft. 
using System.Configuration;
using System.IO;
using System.Text.RegularExpressions;    //работа с регулярными выражениями

namespace MelvaLix
{
    /// <summary>
    /// Keeps no data between calls except the connection string, so its methods can be called in
    /// any order and each call builds fresh lists from the database.
    /// </summary>
    public class CTransferRoll
    {
        /// <summary>
        /// Passed to every SqlConnection created here, to every Cl_READ_PARAM call and to the extra
        /// CTransferRoll instances some methods create for the master-list lookup.
        /// </summary>
        string connectionString;

        /// <summary>
        /// Stores the string as given; a malformed or wrong string surfaces only when a method
        /// creates or opens a SqlConnection with it.
        /// </summary>
        public CTransferRoll(string ConnectionString)
        {
            connectionString = ConnectionString;
        }

        // Метод читает список пользователей 
        public List<ClUserForList> ReadRollUserN(int pSubSystem, string pLoginUser, string ID_OBJECT)
        {
           // Builds the full user list. Each user element of the user-list object yields one
           // ClUserForList with id, surname, name, patronymic, registration date, access limit
           // date and status. p records the last stage reached, so a wrapped SqlException message
           // shows where the failure happened.
           int p = 1;
             // Stays null if the stored procedure returns no row; the loop over
             // UserList.Elements() then throws NullReferenceException, which the SqlException
             // catch does not wrap.
             XElement UserList = null;
            string el1 = "";
            string paramId="";
             ulong ParamId = 0;
            List<ClUserForList> ClBox = new List<ClUserForList>();
            string idObject;


            try
            {
                idObject = ID_OBJECT;

                CTransferRoll readMaster = new CTransferRoll(connectionString);
                // Returns a leading 'Все списки' entry with id 0 followed by the entries of object
                // ID_OBJECT. The Single below throws InvalidOperationException when no entry, or
                // more than one, is named 'Список_пользователей', and that exception leaves the
                // method unwrapped.
                List<Cl_El_MasterList> myListRollMaster = readMaster.ReadRollSysList(idObject);

                //Выбираем ID-списка пользователей
                long iD_LIST = (from el in myListRollMaster
                                where el.propNAME_LIST == "Список_пользователей"
                                select el.propID_LIST).Single();

                //читаем значение ID-объекта корневого класса из БД
                 Cl_READ_PARAM ParamListId = new Cl_READ_PARAM();

                 // The master entry's id is a parameter id. After ViborParamInt runs,
                 // propVARVALUE_INT holds the id of the object that stores the user list, and that
                 // id is what the stored procedure below receives.
                 ParamListId.ViborParamInt(connectionString, (ulong)iD_LIST);
                int iD_list_pk = ParamListId.propVARVALUE_INT;

                // The reader object is only needed for this one value and is not used again.
                ParamListId = null;

                // From here p is 2, covering command setup and the opening of the connection.
                p = 2;
                //Читаем список пользователей
                string iD_object_pk = Convert.ToString(iD_list_pk);

                // The connection is opened inside the using block below and disposed when the
                // block ends, also when ExecuteReader or XML parsing throws.
                SqlConnection myConnection = new SqlConnection(connectionString);

                SqlCommand myCommand = new SqlCommand("valtavanSP_Get_SYSTEM_OBJECT_BY_ID", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                // Object ids are sent as text of up to 10 characters; the largest int, 2147483647,
                // needs exactly 10 digits.
                myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.VarChar, 10));
                myCommand.Parameters["@parID_OBJECT"].Value = iD_object_pk;

                using (myConnection)
                {
                    myConnection.Open();//SingleRow
                    // SingleRow asks for at most one row, so the while loop runs once or not at
                    // all. Column 0 must be of xml type, or GetSqlXml throws InvalidCastException.
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    p = 4;

                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml myXML = myReader.GetSqlXml(0);
                        System.Xml.XmlReader myXmlReader = myXML.CreateReader();
                        // Parses the whole XML value into one element tree whose direct children
                        // are the users.
                        UserList = XElement.Load(myXmlReader);
                    }
                    p = 5;
                    myReader.Close();
                } //принудительный вызов последоватекльности одейсвтий: Dispose, finally, Close и dbConn.Close

                //ДОБАВЛЯЕМ ЭЛЕМЕНТЫ  

                foreach (var el in UserList.Elements())
                {
                    // One result object is built per direct child element. The child's 'id'
                    // attribute must exist, or .Value throws NullReferenceException, and must
                    // parse as Int64, or Convert throws FormatException.
                    ClUserForList ClListUser = new ClUserForList();
                    //1) Читаем ID-пользователя и добавляем его в объект ClUserForList
                    el1 = el.Attribute("id").Value;
                    ClListUser.propID_USER = Convert.ToInt64(el1);


                    //2) Получаем ФИО пользователя как строку
                    Cl_READ_PARAM readPar = new Cl_READ_PARAM();

                    // Descendants searches the whole user subtree, so a paramOb nested at any
                    // depth matches. The (string) cast yields null instead of throwing when an
                    // element has no NameCl attribute.
                    IEnumerable<XElement> el2 = from el5 in el.Descendants("paramOb")
                                                where (string)el5.Attribute("NameCl") == "ФИО"
                                                select el5;

                    // If several paramOb elements match, each is read and the last one wins. If
                    // none match, the three name fields are not assigned by this method.
                    foreach (var el6 in el2)
                    {
                        paramId = el6.Attribute("id").Value;
                        ParamId = Convert.ToUInt64(paramId);
                        // readPar is shared by all parameter reads of this user, so each value is
                        // taken from it right after the matching ViborParam call and before the
                        // next call.
                        readPar.ViborParamString(connectionString, ParamId);

                        string strFIO = readPar.propVARVALUE_STRING;

                        //преобразование строки в массив подстрок:
                        string[] person = strFIO.Split(' ');
                        //Предпринимаем попытку присвоения полям фамилии, имени и отчества;
                        //для этого подсчитываем количество частей, содержащихся в массиве
                        int checkMas = person.Length;

                        // Split works on single spaces. 'A B C' gives three parts, which become
                        // surname A, name B and patronymic C. 'A B' sets patronymic 'Нет', and 'A'
                        // sets both name and patronymic to 'Нет'. An empty string yields one empty
                        // part, so the surname becomes ''. Four or more parts, including ones
                        // produced by a double or trailing space, match no branch and leave the
                        // fields unassigned.
                        if (checkMas == 1)
                        {
                            ClListUser.propSURNAME = person[0];
                            ClListUser.propNAME_USER = "Нет";
                            ClListUser.propPATRONYMIC = "Нет";
                        }

                        if (checkMas == 2)
                        {
                            ClListUser.propSURNAME = person[0];
                            ClListUser.propNAME_USER = person[1];
                            ClListUser.propPATRONYMIC = "Нет";
                        }

                        if (checkMas == 3)
                        {
                            ClListUser.propSURNAME = person[0];
                            ClListUser.propNAME_USER = person[1];
                            ClListUser.propPATRONYMIC = person[2];
                        }

                    }

                    //3) Читаем DATETIME-параметры
                    //3.1) Читаем ДАТУ РЕГИСТРАЦИИ ПОЛЬЗОВАТ.
                    el2 = from el5 in el.Descendants("paramOb")
                          where (string)el5.Attribute("NameCl") == "Дата регистрации"
                          select el5;

                    // Date parameters go through ViborParamDateTime and propVARVALUE_DATETIME. As
                    // with the name, the last match wins and a missing one leaves propDATEREG
                    // unassigned.
                    foreach (var el6 in el2)
                    {
                        paramId = el6.Attribute("id").Value;
                        ParamId = Convert.ToUInt64(paramId);
                        readPar.ViborParamDateTime(connectionString, ParamId);
                        ClListUser.propDATEREG = readPar.propVARVALUE_DATETIME;
                    }

                    //ПРЕДЕЛЬНАЯ ДАТА ДОСТУПА    
                    el2 = from el5 in el.Descendants("paramOb")
                          where (string)el5.Attribute("NameCl") == "Предельная дата доступа"
                          select el5;

                    // The access limit date is read the same way into propDATELIMIT.
                    foreach (var el6 in el2)
                    {
                        paramId = el6.Attribute("id").Value;
                        ParamId = Convert.ToUInt64(paramId);

                        readPar.ViborParamDateTime(connectionString, ParamId);
                        ClListUser.propDATELIMIT = readPar.propVARVALUE_DATETIME;
                    }

                    //ТИП ПОЛЬЗОВАТЕЛЯ
                    el2 = from el5 in el.Descendants("paramOb")
                          where (string)el5.Attribute("NameCl") == "Код статуса пользователя"
                          select el5;

                    foreach (var el6 in el2)
                    {
                        //3.2) Читаем ТИП ПОЛЬЗОВАТЕЛЯ
                        paramId = el6.Attribute("id").Value;
                        // The status parameter's id must parse as UInt64, so a negative or
                        // non-numeric id attribute throws.
                        ParamId = Convert.ToUInt64(paramId);

                        // The status is stored as an integer code. ExchangeBD.Get_USER_STATUS
                        // turns it into the value kept in propTYPE_USER, adding one more lookup
                        // per user.
                        readPar.ViborParamInt(connectionString, ParamId);
                        int val = readPar.propVARVALUE_INT;

                        ClListUser.propTYPE_USER = ExchangeBD.Get_USER_STATUS(connectionString, val);
                    }
                    // The user is added even when none of its named parameters were found, so the
                    // list length always equals the number of user elements.
                    ClBox.Add(ClListUser);
                }
                return ClBox;
            }

            catch (SqlException e)
            {
                // p is 1 until the list object id is known and 2 while the command is built and
                // the connection opens. It becomes 4 once the reader exists and 5 afterwards,
                // including the whole per-user loop.
                string exSql = Convert.ToString(p);
                throw new ApplicationException("ReadRollUser: " + exSql + " error." + ">>" + e.Message);
            }
        }



        //==========================================================================
        // Метод читает список БД
        public List<Cl_RowRollBD> ReadRollBD()
        {
            // Builds the database list. Each element of the 'Список_БД' object gives a short name
            // from its Name attribute, its id, and the values of its 'Наименование' and 'Строка
            // подключения' parameters. The master list id comes from the appSettings key
            // MasterList rather than from an argument.
            int p = 0;
               // Holds the fetched list object and stays null if no row comes back.
               XElement выборка = null;
            string el1 = "";
             ulong ParamId = 0;
            try
            {    // Получаем элемент master-списка в котором описаны классы АПМК                                 
                p = 1;

                //Читаем линк нужного класса                  
                var AppSettingsReader1 = new System.Configuration.AppSettingsReader();
                // AppSettingsReader.GetValue throws InvalidOperationException when the MasterList
                // key is absent from appSettings.
                string MasterListLink = (String)AppSettingsReader1.GetValue("MasterList", typeof(string));

                // Запускаем процедуру чтения master-списка
                CTransferRoll readMaster = new CTransferRoll(connectionString);
                // Same master-list lookup as in ReadRollUserN, here selecting the entry named
                // 'Список_БД'.
                List<Cl_El_MasterList> myListRollMaster = readMaster.ReadRollSysList(MasterListLink);

                //Выбираем ID-списка БД
                long iD_LIST = (from el in myListRollMaster
                                where el.propNAME_LIST == "Список_БД"
                                select el.propID_LIST).Single();

                //читаем значение ID-объекта корневого класса из БД
                Cl_READ_PARAM ParamListId = new Cl_READ_PARAM();

                // The master entry id is a long and is cast to ulong because ViborParamInt takes a
                // ulong.
                ulong paramIdPL = (ulong)iD_LIST;

                ParamListId.ViborParamInt(connectionString, paramIdPL);
                int iD_list_pk = ParamListId.propVARVALUE_INT;

                ParamListId = null;

                p = 2;
                //Читаем список БД
                string iD_object_pk = Convert.ToString(iD_list_pk);
                // p moves from 2 to 3 before the connection object is created, so a 3 in the
                // message points at command setup or opening.
                p = 3;

                SqlConnection myConnection = new SqlConnection(connectionString);

                SqlCommand myCommand = new SqlCommand("valtavanSP_Get_SYSTEM_OBJECT_BY_ID", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.VarChar, 10));
                myCommand.Parameters["@parID_OBJECT"].Value = iD_object_pk;

                using (myConnection)
                {
                    myConnection.Open();//SingleRow
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    p = 4;

                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml myXML = myReader.GetSqlXml(0);
                        System.Xml.XmlReader myXmlReader = myXML.CreateReader();
                        выборка = XElement.Load(myXmlReader);
                    }
                    p = 5;
                    myReader.Close();
                } //принудительный вызов последоватекльности одейсвтий: Dispose, finally, Close и dbConn.Close


                List<Cl_RowRollBD> myBox = new List<Cl_RowRollBD>();
                // Each direct child is one database and must carry both 'Name' and 'id'
                // attributes.
                foreach (var elL in выборка.Elements())
                {
                    p = 6;

                    //Читаем наименование БД
                    Cl_RowRollBD myOb = new Cl_RowRollBD();

                    myOb.propShortNameBD = elL.Attribute("Name").Value;

                    string el0 = elL.Attribute("id").Value;
                    // The database id is kept as ulong, unlike the Int64 ids used in the other
                    // lists.
                    myOb.propIdBD = Convert.ToUInt64(el0);

                    p = 7;

                    Cl_READ_PARAM readPar = new Cl_READ_PARAM();

                    p = 8;

                    // Single demands exactly one 'Наименование' paramOb under the database
                    // element. Zero or two matches throw InvalidOperationException, which the
                    // catch does not wrap, unlike the foreach loops used elsewhere, which tolerate
                    // both cases.
                    XElement el2 = (from el5 in elL.Descendants("paramOb")
                                    where (string)el5.Attribute("NameCl") == "Наименование"
                                    select el5).Single();
                    p = 9;

                    el1 = el2.Attribute("id").Value;
                    ParamId = Convert.ToUInt64(el1);

                    readPar.ViborParamString(connectionString, ParamId);
                    myOb.propNameBD = readPar.propVARVALUE_STRING;
                    p = 10;

                    //читаем строку подключения
                    el2 = (from el5 in elL.Descendants("paramOb")
                           where (string)el5.Attribute("NameCl") == "Строка подключения"
                           select el5).Single();

                    // The connection string of each database is read the same way, through its own
                    // Single, and returned as text in propStrConnect.
                    p = 11;
                    el1 = el2.Attribute("id").Value;
                    ParamId = Convert.ToUInt64(el1);

                    readPar.ViborParamString(connectionString, ParamId);
                    myOb.propStrConnect = readPar.propVARVALUE_STRING;
                    el2 = null;
                    p = 12;
                    myBox.Add(myOb);
                }
                return myBox;
            }

            catch (SqlException e)
            {
                // p values 6 to 12 mark steps inside the per-database loop, so the number shows
                // which read failed for the current database.
                string exSql = Convert.ToString(p);
                throw new ApplicationException("ReadRollBD: " + exSql + " error." + ">>" + e.Message);
            }
        }


        //==========================================================================
        // Метод читает список ФС Касса
        public List<ClFPforList> ReadRollFP(string ID_OBJECT)
        {    // Получаем элемент master-списка в котором описаны классы АПМК                                 
            // Returns the subsystem list of the 'Список_ФП' object as name and id pairs. A fixed
            // 'Все подсистемы' entry with id 0 comes first to serve as an 'all' filter.
            int p = 1;
               XElement FPList = null;
            string el1 = "";
            List<ClFPforList> ClBox = new List<ClFPforList>();
            string idObject;

            try
            {
                idObject = ID_OBJECT;

                // Запускаем процедуру чтения master-списка
                CTransferRoll readMaster = new CTransferRoll(connectionString);
                // Same master-list lookup as ReadRollUserN, selecting the entry named 'Список_ФП'.
                List<Cl_El_MasterList> myListRollMaster = readMaster.ReadRollSysList(idObject);

                //Выбираем ID-списка ФП
                long iD_LIST = (from el in myListRollMaster
                                where el.propNAME_LIST == "Список_ФП"
                                select el.propID_LIST).Single();

                //читаем значение ID-объекта корневого класса из БД
                Cl_READ_PARAM ParamListId = new Cl_READ_PARAM();

                ulong paramIdPL = (ulong)iD_LIST;

                // Resolves the master entry to the object id of the subsystem list, which is then
                // sent as text to the stored procedure.
                ParamListId.ViborParamInt(connectionString, paramIdPL);
                int iD_list_pk = ParamListId.propVARVALUE_INT;

                ParamListId = null;

                p = 2;
                //Читаем список ФП
                string iD_object_pk = Convert.ToString(iD_list_pk);

                SqlConnection myConnection = new SqlConnection(connectionString);

                SqlCommand myCommand = new SqlCommand("valtavanSP_Get_SYSTEM_OBJECT_BY_ID", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.VarChar, 10));
                myCommand.Parameters["@parID_OBJECT"].Value = iD_object_pk;

                using (myConnection)
                {
                    // As in every fetch here, the using block disposes the connection even if
                    // opening, reading or parsing throws.
                    myConnection.Open();//SingleRow
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    p = 4;

                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml myXML = myReader.GetSqlXml(0);
                        System.Xml.XmlReader myXmlReader = myXML.CreateReader();
                        FPList = XElement.Load(myXmlReader);
                    }
                    p = 5;
                    myReader.Close();
                } //принудительный вызов последоватекльности одейсвтий: Dispose, finally, Close и dbConn.Close

                //ДОБАВЛЯЕМ ЭЛЕМЕНТЫ СПИСКА ВСЕЙ КАССЫ

                ClFPforList Cl = new ClFPforList();
                // The filter entry is always first, so real subsystems start at index 1 of the
                // returned list and the filter is recognised by id 0.
                Cl.propNAME_FP = "Все подсистемы";
                Cl.propID_FP = 0;

                ClBox.Add(Cl);

                // Only the Name and id attributes are read here; no parameter lookups are made per
                // subsystem.
                foreach (var elD in FPList.Elements())
                {
                    ClFPforList ClFPlist = new ClFPforList();
                    //1) Читаем имя ФП и добавляем его в объект ClFPforList
                    ClFPlist.propNAME_FP = elD.Attribute("Name").Value;

                    //2) Читаем ID-ФП и добавляем его в объект ClFPforList
                    el1 = elD.Attribute("id").Value;
                    ClFPlist.propID_FP = Convert.ToInt64(el1);

                    ClBox.Add(ClFPlist);
                }
                return ClBox;
            }

            catch (SqlException e)
            {
                string exSql = Convert.ToString(p);
                // The step number and the original SqlException message are both kept in the new
                // message.
                throw new ApplicationException("ReadRollFP: " + exSql + " error." + ">>" + e.Message);
            }
        }

        //==========================================================================
        // Метод классы
        public List<Cl_ClassForList> ReadRollClass()
        {
            // Lists the root classes. A parameterless stored procedure returns XML whose direct
            // children are classes, and the result starts with 'Все классы АПМК', id 0. No master
            // list or id resolution is involved.
            int p = 1;
               XElement ClassList = null;

            try
            {
                SqlConnection myConnection = new SqlConnection(connectionString);
                SqlCommand myCommand = new SqlCommand("valtavanSP_Get_CLASSES_NODE_ROOT", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                using (myConnection)
                {
                    myConnection.Open();//SingleRow
                    // If no row is returned, ClassList stays null and the loop below throws
                    // NullReferenceException.
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    p = 2;

                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml myXML = myReader.GetSqlXml(0);
                        System.Xml.XmlReader myXmlReader = myXML.CreateReader();
                        ClassList = XElement.Load(myXmlReader);
                    }
                    p = 3;
                    myReader.Close();
                } //принудительный вызов последоватекльности одейсвтий: Dispose, finally, Close и dbConn.Close

                // ДОБАВЛЯЕМ ЭЛЕМЕНТЫ СПИСКА КЛАССОВ
                List<Cl_ClassForList> ClBox = new List<Cl_ClassForList>();

                //1) Сначала добавляем элемент-фильтра (Все классы), сохраняя общую нумерацию
                Cl_ClassForList Cl = new Cl_ClassForList();
                Cl.propNAME_Class = "Все классы АПМК";
                Cl.propID_Class = 0;

                ClBox.Add(Cl);

                foreach (var elC in ClassList.Elements())
                {
                    // p is 4 while each class entry is built and 5 once its id is parsed.
                    p = 4;
                    Cl_ClassForList ClClass = new Cl_ClassForList();
                    //1) Читаем имя класса и добавляем его в объект Cl_ClassForList
                    ClClass.propNAME_Class = elC.Attribute("Name").Value;

                    //2) Читаем ID-класса и добавляем его в объект Cl_ClassForList
                    string el1 = elC.Attribute("id").Value;
                    ClClass.propID_Class = Convert.ToInt64(el1);
                    p = 5;
                    ClBox.Add(ClClass);
                }
                return ClBox;
            }

            catch (SqlException e)
            {
                string exSql = Convert.ToString(p);
                throw new ApplicationException("ReadRollClass: " + exSql + " error." + ">>" + e.Message);
            }
        }


        //==========================================================================
        //==========================================================================
        // Метод читает список БД
        public List<ClBDforList> ReadRollBDforList(string ID_MASTER_LIST)
        {    // Получаем элемент master-списка в котором описаны классы АПМК                                 
            // Returns the databases of the 'Список_БД' object reached through master list
            // ID_MASTER_LIST as name and id pairs. It adds no 'all' entry and reads none of the
            // per-database parameters that ReadRollBD reads.
            int p = 1;
               XElement BDList = null;
            string el1 = "";
            List<ClBDforList> ClBox = new List<ClBDforList>();


            try
            {
                // Запускаем процедуру чтения master-списка
                CTransferRoll readMaster = new CTransferRoll(connectionString);
                // ID_MASTER_LIST is passed straight to ReadRollSysList, so it must be the id of a
                // master-list object.
                List<Cl_El_MasterList> myListRollMaster = readMaster.ReadRollSysList(ID_MASTER_LIST);

                //Выбираем ID-списка БД
                long iD_LIST = (from el in myListRollMaster
                                where el.propNAME_LIST == "Список_БД"
                                select el.propID_LIST).Single();

                //читаем значение ID-объекта корневого класса из БД
                Cl_READ_PARAM ParamListId = new Cl_READ_PARAM();

                ulong paramIdPL = (ulong)iD_LIST;

                // Gives the id of the object that holds the database list.
                ParamListId.ViborParamInt(connectionString, paramIdPL);
                int iD_list_pk = ParamListId.propVARVALUE_INT;

                ParamListId = null;

                p = 2;
                //Читаем список БД
                string iD_object_pk = Convert.ToString(iD_list_pk);

                SqlConnection myConnection = new SqlConnection(connectionString);

                SqlCommand myCommand = new SqlCommand("valtavanSP_Get_SYSTEM_OBJECT_BY_ID", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.VarChar, 10));
                myCommand.Parameters["@parID_OBJECT"].Value = iD_object_pk;

                using (myConnection)
                {
                    myConnection.Open();//SingleRow
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    p = 4;

                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml myXML = myReader.GetSqlXml(0);
                        System.Xml.XmlReader myXmlReader = myXML.CreateReader();
                        BDList = XElement.Load(myXmlReader);
                    }
                    p = 5;
                    myReader.Close();
                } //принудительный вызов последоватекльности одейсвтий: Dispose, finally, Close и dbConn.Close


                // Each child needs 'Name' and an Int64 'id'; a missing attribute throws
                // NullReferenceException.
                foreach (var elB in BDList.Elements())
                {
                    ClBDforList ClBDList = new ClBDforList();
                    //1) Читаем имя БД и добавляем его в объект ClBDforList
                    ClBDList.propNAME_BD = elB.Attribute("Name").Value;

                    //2) Читаем ID-БД и добавляем его в объект ClBDforList
                    el1 = elB.Attribute("id").Value;
                    ClBDList.propID_BD = Convert.ToInt64(el1);

                    ClBox.Add(ClBDList);
                }
                return ClBox;
            }

            catch (SqlException e)
            {
                string exSql = Convert.ToString(p);
                throw new ApplicationException("ReadListBD: " + exSql + " error." + ">>" + e.Message);
            }
        }




        //Для заполнения UserListDropDown===============================================================================UserListDropDown
        // Метод читает список пользователей 
        public List<Cl_ListUserCutVersion> ReadRollUserForListDropDown(string ID_OBJECT) //ReadRollUser
        {    // Получаем элемент master-списка в котором описаны классы АПМК                                 
            // Returns users as name and id pairs for a drop-down, led by 'Все пользователи' with
            // id 0. The master-list and id lookups run before the try block, so their failures are
            // never wrapped here. ReadRollSysList wraps its own SqlException.
            int p = 1;
               XElement UserList = null;
            string el1 = "";

            // Запускаем процедуру чтения master-списка
            List<Cl_El_MasterList> myListRollMaster = ReadRollSysList(ID_OBJECT);

            //По входному ID-объекту в списке Master-list выбираем ID-списка пользователей
            long iD_LIST = (from el in myListRollMaster
                            where el.propNAME_LIST == "Список_пользователей"
                            select el.propID_LIST).Single();
            // The long id passes through a string and back to ulong; for a negative value
            // Convert.ToUInt64 throws OverflowException.
            string strDIDS = Convert.ToString(iD_LIST);

            Cl_READ_PARAM ParamListId = new Cl_READ_PARAM();

            ulong paramId = Convert.ToUInt64(strDIDS);
            ParamListId.ViborParamInt(connectionString, paramId);
            // The integer read here is the id of the object that stores the user list.
            int iD_list_pk = ParamListId.propVARVALUE_INT;

            string iD_object_pk = Convert.ToString(iD_list_pk);

            List<Cl_ListUserCutVersion> ClBox = new List<Cl_ListUserCutVersion>();

            try
            {
                SqlConnection myConnection = new SqlConnection(connectionString);

                SqlCommand myCommand = new SqlCommand("valtavanSP_Get_SYSTEM_OBJECT_BY_ID", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.VarChar, 10));
                myCommand.Parameters["@parID_OBJECT"].Value = iD_object_pk;

                using (myConnection)
                {
                    myConnection.Open();//SingleRow
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    p = 4;

                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml myXML = myReader.GetSqlXml(0);
                        System.Xml.XmlReader myXmlReader = myXML.CreateReader();
                        UserList = XElement.Load(myXmlReader);
                    }
                    p = 5;
                    myReader.Close();
                } //принудительный вызов последоватекльности одейсвтий: Dispose, finally, Close и dbConn.Close

                //ДОБАВЛЯЕМ ЭЛЕМЕНТЫ  

                //1) Сначала добавляем элемент-фильтра (ВСЕ ПОЛЬЗОВАТЕЛИ), сохраняя общую нумерацию

                Cl_ListUserCutVersion user = new Cl_ListUserCutVersion();
                // The filter entry is added before any real user, so its id 0 can stand for 'all
                // users' in the caller.
                user.propNAME = "Все пользователи";
                user.propID_USER = 0;

                ClBox.Add(user);

                //и ОСТАЛЬНЫЕ ЭЛЕМЕНТЫ                
                foreach (var el in UserList.Elements())                {
                    // The display name comes straight from the element's Name attribute, so no
                    // per-user parameter reads happen, unlike in ReadRollUserN.
                    Cl_ListUserCutVersion listUser = new Cl_ListUserCutVersion();                    
                    //2) Получаем ФИО пользователя как строку
                    //2.1) Читаем ФИО пользователя из контекста XML-описания
                    listUser.propNAME = el.Attribute("Name").Value;

                    //3) Читаем ID-пользователя и добавляем его в объект Cl_ListUserCutVersion
                    el1 = el.Attribute("id").Value;
                    listUser.propID_USER = Convert.ToInt64(el1);
                                                              
                    ClBox.Add(listUser);
                }
                return ClBox;
            }

            catch (SqlException e)
            {
                // p is 1 until the reader exists, then 4 while reading and 5 after it closes.
                string exSql = Convert.ToString(p);
                throw new ApplicationException("ReadRollFP: " + exSql + " error." + ">>" + e.Message);
            }
        }

        //Для заполнения UserListBox===============================================================================UserListBox
        // Метод читает список пользователей 
        public List<Cl_ListUserCutVersion> ReadListUserForListBox(string ID_MASTER_LIST) //ReadRollUser
        {    // Получаем элемент master-списка в котором описаны классы АПМК                                 
            // Same lookup as ReadRollUserForListDropDown but without the leading 'all' entry, for
            // a list box. The master-list and id lookups again run outside the try block.
            int p = 1;
               XElement UserList = null;
            string el1 = "";

            // Запускаем процедуру чтения master-списка
            List<Cl_El_MasterList> myListRollMaster = ReadRollSysList(ID_MASTER_LIST);

            //По входному ID-списка Master-list выбираем ID объекта, содержащего список пользователей
            long iD_LIST = (from el in myListRollMaster
                            where el.propNAME_LIST == "Список_пользователей"
                            select el.propID_LIST).Single();

            Cl_READ_PARAM ParamListId = new Cl_READ_PARAM();

            // Convert.ToUInt64(long) throws OverflowException for a negative id.
            ulong ListMasterId = Convert.ToUInt64(iD_LIST);
            ParamListId.ViborParamInt(connectionString, ListMasterId);
            int iD_list_pk = ParamListId.propVARVALUE_INT;

            string iD_object_pk = Convert.ToString(iD_list_pk);

            List<Cl_ListUserCutVersion> BoxUser = new List<Cl_ListUserCutVersion>();
                       

            try
            {
                SqlConnection myConnection = new SqlConnection(connectionString);

                SqlCommand myCommand = new SqlCommand("valtavanSP_Get_SYSTEM_OBJECT_BY_ID", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.VarChar, 10));
                myCommand.Parameters["@parID_OBJECT"].Value = iD_object_pk;

                using (myConnection)
                {
                    myConnection.Open();//SingleRow
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    p = 4;

                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml myXML = myReader.GetSqlXml(0);
                        System.Xml.XmlReader myXmlReader = myXML.CreateReader();
                        UserList = XElement.Load(myXmlReader);
                    }
                    p = 5;
                    myReader.Close();
                } //принудительный вызов последоватекльности одейсвтий: Dispose, finally, Close и dbConn.Close

                // Each user element must carry 'Name' and an Int64 'id'.
                foreach (var el in UserList.Elements())
                {
                    Cl_ListUserCutVersion listUser = new Cl_ListUserCutVersion();
                    //1) Получаем ФИО пользователя как строку
                    //1.1) Читаем ФИО пользователя из контекста XML-описания
                    listUser.propNAME = el.Attribute("Name").Value;

                    //2) Читаем ID-пользователя и добавляем его в объект Cl_ListUserCutVersion
                    el1 = el.Attribute("id").Value;
                    listUser.propID_USER = Convert.ToInt64(el1);

                    BoxUser.Add(listUser);
                }
                return BoxUser;
            }

            catch (SqlException e)
            {
                string exSql = Convert.ToString(p);
                throw new ApplicationException("ReadRollFP: " + exSql + " error." + ">>" + e.Message);
            }
        }
        //Для заполнения UserListBox===============================================================================UserListBox


        //==========================================================================
        // Метод читает список master-списков 
        public List<Cl_El_MasterList> ReadRollSysList(string ID_OBJECT)
        {    // Получаем элемент master-списка в котором описаны классы АПМК                                 
            // Reads a master list itself. The object ID_OBJECT is fetched directly, with no id
            // resolution, and each direct child becomes an entry named by its NameCl attribute.
            // Most other list methods call this and then pick entries from the result by name.
            int p = 1;
               XElement MasterList = null;
            string el1 = "";

            // Запускаем процедуру чтения master-списка
            List<Cl_El_MasterList> ClBox = new List<Cl_El_MasterList>();

            try
            {
                // ID_OBJECT is sent as it is given, so it must be the textual id of a master-list
                // object.
                string iD_object_pk = ID_OBJECT;

                SqlConnection myConnection = new SqlConnection(connectionString);

                SqlCommand myCommand = new SqlCommand("valtavanSP_Get_SYSTEM_OBJECT_BY_ID", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.VarChar, 10));
                myCommand.Parameters["@parID_OBJECT"].Value = iD_object_pk;

                using (myConnection)
                {
                    myConnection.Open();//SingleRow
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    p = 4;

                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml myXML = myReader.GetSqlXml(0);
                        System.Xml.XmlReader myXmlReader = myXML.CreateReader();
                        MasterList = XElement.Load(myXmlReader);
                    }
                    p = 5;
                    myReader.Close();
                } //принудительный вызов последоватекльности одейсвтий: Dispose, finally, Close и dbConn.Close



                //1) Сначала добавляем элемент-фильтра (Все списки), сохраняя общую нумерацию
                Cl_El_MasterList Cl = new Cl_El_MasterList();
                // The leading 'Все списки' entry with id 0 is always present. Callers that pick a
                // specific list name with Single do not match it.
                Cl.propNAME_LIST = "Все списки";
                Cl.propID_LIST = 0;

                // Because of this entry, even a master list with no children returns one element.
                ClBox.Add(Cl);

                foreach (var la in MasterList.Elements())
                {
                    Cl_El_MasterList ClElMaster = new Cl_El_MasterList();
                    //1) Читаем имя списка и добавляем его в объект Cl_El_MasterList
                    ClElMaster.propNAME_LIST = la.Attribute("NameCl").Value;

                    //2) Читаем ID-списка и добавляем его в объект Cl_El_MasterList
                    el1 = la.Attribute("id").Value;
                    // Callers compare the NameCl text exactly, for example against
                    // 'Список_пользователей', so case and underscores must match.
                    ClElMaster.propID_LIST = Convert.ToInt64(el1);
                    ClBox.Add(ClElMaster);
                }
                return ClBox;
            }

            catch (SqlException e)
            {
                string exSql = Convert.ToString(p);
                throw new ApplicationException("ReadRollSysList: " + exSql + " error." + ">>" + e.Message);
            }
        }



        //==========================================================================
        // Метод читает список ФС Касса
        public List<Cl_FP_PageListFP> ReadRollFPforPage(string ID_OBJECT)
        {    // Получаем элемент master-списка в котором описаны классы АПМК                                 
            // Builds the detailed subsystem list for a page. Name and id come from attributes, and
            // per subsystem Cl_READ_PARAM reads the 'Время регистрации' date, an access text
            // derived from 'Блокировка доступа', and the 'Код ФС' string.
            int p =1;
               XElement FPList = null;
            string el1 = "";
            string paramId="";
             ulong ParamId = 0;
            List<Cl_FP_PageListFP> ClBox = new List<Cl_FP_PageListFP>();
            string idObject;


            try
            {
                idObject = ID_OBJECT;
                CTransferRoll readMaster = new CTransferRoll(connectionString);
                // Master-list lookup for the entry named 'Список_ФП', as in ReadRollFP.
                List<Cl_El_MasterList> myListRollMaster = readMaster.ReadRollSysList(idObject);

                //Выбираем ID-списка ФП
                long iD_LIST = (from el in myListRollMaster
                                where el.propNAME_LIST == "Список_ФП"
                                select el.propID_LIST).Single();

                //читаем значение ID-объекта корневого класса из БД
                Cl_READ_PARAM ParamListId = new Cl_READ_PARAM();

                ParamListId.ViborParamInt(connectionString, (ulong)iD_LIST);
                int iD_list_pk = ParamListId.propVARVALUE_INT;

                ParamListId = null;

                p = 2;
                //Читаем список ФП
                string iD_object_pk = Convert.ToString(iD_list_pk);

                SqlConnection myConnection = new SqlConnection(connectionString);

                SqlCommand myCommand = new SqlCommand("valtavanSP_Get_SYSTEM_OBJECT_BY_ID", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.VarChar, 10));
                myCommand.Parameters["@parID_OBJECT"].Value = iD_object_pk;

                using (myConnection)
                {
                    myConnection.Open();//SingleRow
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    p = 4;

                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml myXML = myReader.GetSqlXml(0);
                        System.Xml.XmlReader myXmlReader = myXML.CreateReader();
                        FPList = XElement.Load(myXmlReader);
                    }
                    p = 5;
                    myReader.Close();
                } //принудительный вызов последоватекльности одейсвтий: Dispose, finally, Close и dbConn.Close

                //ДОБАВЛЯЕМ ЭЛЕМЕНТЫ           

                foreach (var el in FPList.Elements())
                {
                    Cl_FP_PageListFP ClListFP = new Cl_FP_PageListFP();
                    //1) Читаем ФС и добавляем его в объект Cl_FP_PageListFP
                    ClListFP.propNAME_FP = el.Attribute("Name").Value;

                    //2) Читаем ID-ФС и добавляем его в объект Cl_FP_PageListFP
                    el1 = el.Attribute("id").Value;
                    ClListFP.propID_FP = Convert.ToInt64(el1);

                    //3) Читаем DATETIME-параметры
                    //3.1) Читаем ДАТУ РЕГИСТРАЦИИ ФС
                    Cl_READ_PARAM readPar = new Cl_READ_PARAM();

                    IEnumerable<XElement> el2 = from el5 in el.Descendants("paramOb")
                                                where (string)el5.Attribute("NameCl") == "Время регистрации"
                                                select el5;

                    // The last matching 'Время регистрации' parameter sets propDATEREG; with none
                    // it is not assigned.
                    foreach (var el6 in el2)
                    {
                        paramId = el6.Attribute("id").Value;
                        ParamId = Convert.ToUInt64(paramId);
                        readPar.ViborParamDateTime(connectionString, ParamId);
                        ClListFP.propDATEREG = readPar.propVARVALUE_DATETIME;
                    }

                    //БЛОКИРОВКА ДОСТУПА    
                    el2 = from el5 in el.Descendants("paramOb")
                          where (string)el5.Attribute("NameCl") == "Блокировка доступа"
                          select el5;

                    foreach (var el6 in el2)
                    {
                        paramId = el6.Attribute("id").Value;
                        ParamId = Convert.ToUInt64(paramId);

                        readPar.ViborParamInt(connectionString, ParamId);
                        int val = readPar.propVARVALUE_INT;
                        string val_str = Convert.ToString(val);

                        // The access parameter is an integer. 1 gives 'Доступ разрешен (1)' and 0
                        // gives 'Нет доступа (0)'. Any other value leaves propACCESS unassigned,
                        // and with several matches the last one wins.
                        if (val == 1) ClListFP.propACCESS = "Доступ разрешен (" + val_str + ")";

                        if (val == 0) ClListFP.propACCESS = "Нет доступа (" + val_str + ")";
                    }

                    //КОД ПОДСИСТЕМЫ    
                    el2 = from el5 in el.Descendants("paramOb")
                          where (string)el5.Attribute("NameCl") == "Код ФС"
                          select el5;

                    foreach (var el6 in el2)
                    {
                        paramId = el6.Attribute("id").Value;
                        ParamId = Convert.ToUInt64(paramId);

                        // The subsystem code is read as text and stored without conversion.
                        readPar.ViborParamString(connectionString, ParamId);
                        ClListFP.propKODFP = readPar.propVARVALUE_STRING;
                    }
                    ClBox.Add(ClListFP);
                }
                return ClBox;
            }

            catch (SqlException e)
            {
                string exSql = Convert.ToString(p);
                // The wrapped message names the method and the last stage reached.
                throw new ApplicationException("ReadRollFPforPage: " + exSql + " error."

                    + ">>" + e.Message);
            }
        }

        //==========================================================================
        // Метод читает список работ для страницы Работы 
        public List<Cl_Work_For_List> ReadRollWork(string ID_OBJECT)
        {    // Получаем элемент master-списка в котором описаны классы АПМК                                 
            // Builds the work list for a page in two stages. The 'Список_работ' object holds a
            // paramOb whose text is a ';'-separated list of work object ids, and each id is then
            // fetched as its own object to read name, opening date and mode.
            int p = 1;
               XElement work = null;
               // Holds the XML of the work currently being processed in the loop below.
               XElement listRef = null;
            string el2 = "";
            string paramId="";
             ulong ParamId = 0;
            List<Cl_Work_For_List> ClBox = new List<Cl_Work_For_List>();
            string idObject;

            try
            {
                idObject = ID_OBJECT;
                CTransferRoll readMaster = new CTransferRoll(connectionString);
                List<Cl_El_MasterList> myListRollMaster = readMaster.ReadRollSysList(idObject);

                //Выбираем ID-списка работ
                long iD_LIST = (from el in myListRollMaster
                                where el.propNAME_LIST == "Список_работ"
                                select el.propID_LIST).Single();

                //читаем значение ID-объекта корневого класса из БД
                Cl_READ_PARAM ParamListId = new Cl_READ_PARAM();

                ParamListId.ViborParamInt(connectionString, (ulong)iD_LIST);
                int iD_list_pk = ParamListId.propVARVALUE_INT;

                ParamListId = null;

                p = 2;

                //Читаем список работ
                string iD_object_pk = Convert.ToString(iD_list_pk);

                SqlConnection myConnection = new SqlConnection(connectionString);

                SqlCommand myCommand = new SqlCommand("valtavanSP_Get_SYSTEM_OBJECT_BY_ID", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.VarChar, 10));
                myCommand.Parameters["@parID_OBJECT"].Value = iD_object_pk;

                using (myConnection)
                {
                    myConnection.Open();//SingleRow
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    p = 4;

                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml myXML = myReader.GetSqlXml(0);
                        System.Xml.XmlReader myXmlReader = myXML.CreateReader();
                        work = XElement.Load(myXmlReader);
                    }
                    p = 5;
                    myReader.Close();
                } //принудительный вызов последоватекльности одейсвтий: Dispose, finally, Close и dbConn.Close

                //ДОБАВЛЯЕМ ЭЛЕМЕНТЫ           
                //читаем ссылку на ссылочный список - parObRef

                XElement elParamOb = work.Element("paramOb");
                // Element takes only the first direct paramOb child. If there is none it returns
                // null and reading its id throws NullReferenceException.
                el2 = elParamOb.Attribute("id").Value;

                ParamId = Convert.ToUInt64(el2);
                Cl_READ_PARAM readPar = new Cl_READ_PARAM();
                readPar.ViborParamString(connectionString, ParamId);
                string listLink = readPar.propVARVALUE_STRING;

                // For example, the text '12;15;40' gives three ids and three separate fetches,
                // kept in that order in the result.
                string[] ListWork = listLink.Split(';');

                // Each id gets a new connection, which is disposed at the end of its using block
                // before that work's parameters are read.
                foreach (string i in ListWork)
                {
                    SqlConnection myConnection1 = new SqlConnection(connectionString);

                    SqlCommand myCommand1 = new SqlCommand("valtavanSP_Get_SYSTEM_OBJECT_BY_ID", myConnection1);
                    myCommand1.CommandType = CommandType.StoredProcedure;
                    myCommand1.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.VarChar, 10));
                    myCommand1.Parameters["@parID_OBJECT"].Value = i;

                    using (myConnection1)
                    {
                        myConnection1.Open();//SingleRow
                        SqlDataReader myReader = myCommand1.ExecuteReader(CommandBehavior.SingleRow);
                        p = 4;

                        while (myReader.Read())
                        {
                            System.Data.SqlTypes.SqlXml myXML = myReader.GetSqlXml(0);
                            System.Xml.XmlReader myXmlReader = myXML.CreateReader();
                            listRef = XElement.Load(myXmlReader);
                        }
                        p = 5;
                        myReader.Close();
                    } //принудительный вызов последоватекльности одейсвтий: Dispose, finally, Close и dbConn.Close


                    Cl_Work_For_List ClListWork = new Cl_Work_For_List();
                    // The id text must parse as Int64. An empty piece, such as one left by a
                    // trailing ';', or non-numeric text makes Convert.ToInt64 throw
                    // FormatException, which the catch does not wrap.
                    ClListWork.propID_WORK = Convert.ToInt64(i);                    

                    //Читаем НАИМЕНОВАНИЕ РАБОТЫ
                    Cl_READ_PARAM readPar1 = new Cl_READ_PARAM();

                    // Parameters are searched in the fetched work object; readPar1 serves all
                    // three reads of this work.
                    IEnumerable<XElement> el3 = from el5 in listRef.Descendants("paramOb")
                                                where (string)el5.Attribute("NameCl") == "Наименование"
                                                select el5;

                    foreach (var el6 in el3)
                    {
                        paramId = el6.Attribute("id").Value;
                        ParamId = Convert.ToUInt64(paramId);
                        readPar1.ViborParamString(connectionString, ParamId);
                        ClListWork.propNAME_WORK = readPar1.propVARVALUE_STRING;
                    }

                    //Читаем ДАТУ ОТКРЫТИЯ РАБОТЫ
                    el3 = from el5 in listRef.Descendants("paramOb")
                          where (string)el5.Attribute("NameCl") == "Дата открытия"
                          select el5;

                    foreach (var el6 in el3)
                    {
                        paramId = el6.Attribute("id").Value;
                        ParamId = Convert.ToUInt64(paramId);
                        readPar1.ViborParamDateTime(connectionString, ParamId);
                        // The last matching 'Дата открытия' parameter sets propDATEREG.
                        ClListWork.propDATEREG = readPar1.propVARVALUE_DATETIME;
                    }

                    //РЕЖИМ
                    el3 = from el5 in listRef.Descendants("paramOb")
                          where (string)el5.Attribute("NameCl") == "Режим"
                          select el5;

                    foreach (var el6 in el3)
                    {
                        //Читаем параметр
                        paramId = el6.Attribute("id").Value;
                        ParamId = Convert.ToUInt64(paramId);

                        readPar1.ViborParamString(connectionString, ParamId);
                        // The mode is stored as the parameter's text, not as a code.
                        ClListWork.propREGIME = readPar1.propVARVALUE_STRING;
                    }
                    ClBox.Add(ClListWork);
                }


                return ClBox;
            }

            catch (SqlException e)
            {
                string exSql = Convert.ToString(p);
                throw new ApplicationException("ReadRoll_Work_forPage: " + exSql + " error." + ">>" + e.Message);
            }
        }

        //Метод с выбором работ из словаря работ для сформированного отчета (на вкладке Формы в контроле типа DropList)
        //формирует элеменнты списка, который выводится на форме "TransferUser" для выбора iD работы, задаваемой 
        //возможными комбинации прав разных ролей (создатель, согласующий, подписывающий)
        public List<Cl_Work_For_DropList> ReadListWork(string ID_OBJECT)
        {    // Получаем элемент master-списка в котором описаны классы АПМК                                 
            // Lists works for a drop-down through the same two-stage lookup as ReadRollWork. It
            // reads only each work's name and starts with 'Все работы', id 0.
            int p = 1;
               XElement work = null;
               XElement listRef = null;
            string el2 = "";

            List<Cl_Work_For_DropList> ClBox = new List<Cl_Work_For_DropList>();
            string idObject;

            try
            {
                idObject = ID_OBJECT;
                CTransferRoll readMaster = new CTransferRoll(connectionString);
                List<Cl_El_MasterList> myListRollMaster = readMaster.ReadRollSysList(idObject);

                //Выбираем ID-списка работ
                long iD_LIST = (from el in myListRollMaster
                                where el.propNAME_LIST == "Список_работ"
                                select el.propID_LIST).Single();

                //читаем значение ID-объекта корневого класса из БД
                Cl_READ_PARAM ParamListId = new Cl_READ_PARAM();

                ParamListId.ViborParamInt(connectionString, (ulong)iD_LIST);
                int iD_list_pk = ParamListId.propVARVALUE_INT;

                ParamListId = null;

                p = 2;

                //Читаем список работ
                string iD_object_pk = Convert.ToString(iD_list_pk);

                SqlConnection myConnection = new SqlConnection(connectionString);

                SqlCommand myCommand = new SqlCommand("valtavanSP_Get_SYSTEM_OBJECT_BY_ID", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.VarChar, 10));

                myCommand.Parameters["@parID_OBJECT"].Value = iD_list_pk;                

                using (myConnection)
                {
                    myConnection.Open();//SingleRow
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);
                    p = 4;

                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml myXML = myReader.GetSqlXml(0);
                        System.Xml.XmlReader myXmlReader = myXML.CreateReader();
                        work = XElement.Load(myXmlReader);
                    }
                    p = 5;
                    myReader.Close();
                } //принудительный вызов последоватекльности одейсвтий: Dispose, finally, Close и dbConn.Close

                //1) Сначала добавляем элемент-фильтра (ВСЕ РАБОТЫ), сохраняя общую нумерацию

                Cl_Work_For_DropList work1 = new Cl_Work_For_DropList();
                // The filter entry comes before the real works, which keep the order of the id
                // list.
                work1.propNAME_WORK = "Все работы";
                work1.propID_WORK = 0;

                ClBox.Add(work1);

                //ДОБАВЛЯЕМ ЭЛЕМЕНТЫ           
                //читаем ссылку на ссылочный список - parObRef

                XElement parOb = work.Element("paramOb");
                // Only the first direct paramOb child of the list object is used; its value holds
                // the work ids.
                el2 = parOb.Attribute("id").Value;

                ulong ParamId = Convert.ToUInt64(el2);
                Cl_READ_PARAM readPar = new Cl_READ_PARAM();
                readPar.ViborParamString(connectionString, ParamId);
                string ClassDolg = readPar.propVARVALUE_STRING;
               
                // The text is split on ';', so each piece must be one work id.
                string[] ListWork = ClassDolg.Split(';');

                foreach (string i in ListWork)
                {
                    SqlConnection myConnection1 = new SqlConnection(connectionString);

                    SqlCommand myCommand1 = new SqlCommand("valtavanSP_Get_SYSTEM_OBJECT_BY_ID", myConnection1);
                    myCommand1.CommandType = CommandType.StoredProcedure;
                    myCommand1.Parameters.Add(new SqlParameter("@parID_OBJECT", SqlDbType.VarChar, 10));
                    myCommand1.Parameters["@parID_OBJECT"].Value = i;

                    using (myConnection1)
                    {
                        myConnection1.Open();//SingleRow
                        SqlDataReader myReader = myCommand1.ExecuteReader(CommandBehavior.SingleRow);
                        p = 4;

                        while (myReader.Read())
                        {
                            System.Data.SqlTypes.SqlXml myXML = myReader.GetSqlXml(0);
                            System.Xml.XmlReader myXmlReader = myXML.CreateReader();
                            listRef = XElement.Load(myXmlReader);
                        }
                        p = 5;
                        myReader.Close();
                    } //принудительный вызов последоватекльности одейсвтий: Dispose, finally, Close и dbConn.Close


                    Cl_Work_For_DropList ClListWork = new Cl_Work_For_DropList();
                    // Each piece must parse as Int64, or FormatException leaves the method
                    // unwrapped.
                    ClListWork.propID_WORK = Convert.ToInt64(i);

                    //Читаем НАИМЕНОВАНИЕ РАБОТЫ
                    Cl_READ_PARAM readPar1 = new Cl_READ_PARAM();

                    IEnumerable<XElement> el3 = from el5 in listRef.Descendants("paramOb")
                                                where (string)el5.Attribute("NameCl") == "Наименование"
                                                select el5;

                    foreach (var el6 in el3)
                    {
                        el2 = el6.Attribute("id").Value;
                        ParamId = Convert.ToUInt64(el2);
                        readPar1.ViborParamString(connectionString, ParamId);
                        // With no 'Наименование' parameter, propNAME_WORK is not set.
                        ClListWork.propNAME_WORK = readPar1.propVARVALUE_STRING;
                    }
                    ClBox.Add(ClListWork);
                }
                return ClBox;
            }

            catch (SqlException e)
            {
                string exSql = Convert.ToString(p);
                throw new ApplicationException("ReadListWork: " + exSql + " error." + ">>" + e.Message);
            }
        }
        //==========================================================================
        // Метод формирует список объетов, которые принадлежат заданному классу
        public List<Cl_El_ListObjForClass> FormListObjForClass(string ID_OBJECT)
        {
            // Finds the objects of the same class as ID_OBJECT. It loads the whole object document
            // and locates the element whose id equals ID_OBJECT. It then takes that element's idCl
            // and returns id and Name of every other element with the same idCl.
            int p = 1;
               XElement ObXML = null;
               XElement ClassOb = null;
            string idClassOb = "";

            List<Cl_El_ListObjForClass> ListObj = new List<Cl_El_ListObjForClass>();

            try
            {
                //читаем значение ID-объекта корневого класса из БД  

                SqlConnection myConnection = new SqlConnection(connectionString);

                SqlCommand myCommand = new SqlCommand("valtavanSP_Get_PLAN_OBJECT", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                myCommand.Parameters.Add(new SqlParameter("@parKOD_PLAN_OBJECT", SqlDbType.Int, 4));
                // The plan code is fixed at 1; the returned row holds the whole object tree as XML
                // in column 0.
                myCommand.Parameters["@parKOD_PLAN_OBJECT"].Value = 1;

                p = 2;

                XDocument docXML = null;

                using (myConnection)
                {
                    myConnection.Open();//SingleRow
                    SqlDataReader myReader = myCommand.ExecuteReader(CommandBehavior.SingleRow);

                    p = 3;
                    while (myReader.Read())
                    {
                        System.Data.SqlTypes.SqlXml myXML = myReader.GetSqlXml(0);
                        System.Xml.XmlReader myXmlReader = myXML.CreateReader();
                        // Loaded as an XDocument so that XPath can search from the document root.
                        docXML = XDocument.Load(myXmlReader);
                    }
                    p = 4;
                    myReader.Close();
                } //принудительный вызов последоватекльности одейсвтий: Dispose, finally, Close и dbConn.Close

                //читаем idCl = id_class в элементе с параметром ID_OBJECT                
                string strId = String.Format("//*[@id=\"{0}\"]", ID_OBJECT);
                ClassOb = docXML.XPathSelectElement(strId);

                p = 5;
                // All objects of one class share this idCl value, and it is the only key used for
                // the search below.
                string idClassOb0 = ClassOb.Attribute("idCl").Value;
                p = 6;

                //Выбираем все элементы в XML-документе с заданным классом
                ObXML = docXML.Root;
                p = 7;
                // Descendants of the root do not include the root itself. Elements without idCl
                // compare as null and are skipped.
                IEnumerable<XElement> ObjForClass = from el in ObXML.Descendants()
                           where (string)el.Attribute("idCl") == idClassOb0
                           select el;

                foreach (var el in ObjForClass)
                {
                    // Suppose element 15 has idCl 3 and elements 15, 22 and 40 carry idCl 3; the
                    // result then holds 22 and 40. The comparison is on exact text, so '015' and
                    // '15' count as different.
                    idClassOb = el.Attribute("id").Value;

                    //исключаем выбранный объект из списка-выборки
                    if (idClassOb != ID_OBJECT)
                    {
                        Cl_El_ListObjForClass listOb = new Cl_El_ListObjForClass();
                        p = 8;
                        listOb.propID_OBJ = idClassOb;

                        // Every element of the class must carry a Name attribute, or .Value throws
                        // NullReferenceException.
                        listOb.propNAME_OBJ = el.Attribute("Name").Value;

                        ListObj.Add(listOb);
                    }
                }
                return ListObj;                
            }

            catch (SqlException e)
            {
                string exSql = Convert.ToString(p);
                throw new ApplicationException("FormListObjForClass: " + exSql + " error." + ">>" + e.Message);
            }
        }

        //==========================================================================
        // Метод читает Log-файл
        public List<Cl_Roll_Log> ReadRollLog(DateTime dtDATE_START, DateTime dtDATE_FIN, int iKOD_EVENT, long lnID_USER)
        {
            // Reads log records filtered by date range, event code and user id through a stored
            // procedure, one Cl_Roll_Log per row. Unlike the list methods it uses try/finally, so
            // the connection is closed on success and on failure.
            string pEventName = "";
            string pWho = "";
            ulong pId = 0;
           
            //---------------------Процедура выбора ----------------------
            //1) Открываем DB

            List<Cl_Roll_Log> ClBox = new List<Cl_Roll_Log>();

            SqlConnection myConnection = new SqlConnection(connectionString);

            //2) Выбираем данные
            SqlCommand myCommand = new SqlCommand("valtavanSP_READ_LOG", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            // Filtering by these four values happens inside the stored procedure; the method
            // passes them on unchanged.
            myCommand.Parameters.Add(new SqlParameter("@parDATE_START", SqlDbType.DateTime, 8));
            myCommand.Parameters["@parDATE_START"].Value = dtDATE_START;
            myCommand.Parameters.Add(new SqlParameter("@parDATE_FIN", SqlDbType.DateTime, 8));
            myCommand.Parameters["@parDATE_FIN"].Value = dtDATE_FIN;
            myCommand.Parameters.Add(new SqlParameter("@parKOD_EVENT", SqlDbType.Int, 4));
            myCommand.Parameters["@parKOD_EVENT"].Value = iKOD_EVENT;
            myCommand.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_USER"].Value = lnID_USER;
            //3) Заполняем Box

            try
            {
                myConnection.Open();

                // Rows must come as date, event name, who, a bigint id and an int key, in that
                // column order. Other types make the typed getters throw InvalidCastException, and
                // a NULL throws SqlNullValueException.
                SqlDataReader myReader = myCommand.ExecuteReader();

                while (myReader.Read())
                {
                    Cl_Roll_Log temp = new Cl_Roll_Log();
                    DateTime RECORD_DATE = myReader.GetDateTime(0);
                    pEventName = myReader.GetString(1);
                    pWho = myReader.GetString(2);
                    pId = (ulong)myReader.GetInt64(3);
                    temp.propID_RJ = myReader.GetInt32(4);

                    temp.propDATE_RECORD = RECORD_DATE;
                    temp.propNAME_EVENT = pEventName;
                    // For example, who 'X' with id 42 is shown as 'X (42)'.
                    temp.propNAME_ID_USER = pWho + " (" + Convert.ToString(pId) + ")";

                    ClBox.Add(temp);
                }
                myReader.Close();
                return ClBox;
            }

            catch (SqlException e)
            {
                // The message carries no step number; the finally block still closes the
                // connection after the new exception is thrown.
                throw new ApplicationException("ReadUser error." + e.Message);
            }

            finally
            { myConnection.Close(); }

        }


        #region ФОРМИРОВАНИЕ LOG-ФАЙЛА

        //==========================================================================

        public void LogPrint(long lnID_USER, string pDirPrint)
        {
            // Writes every log record returned for lnID_USER to a new text file in pDirPrint, one
            // line per record, in code page 1251. The file is opened before the query. The finally
            // block closes the connection and then flushes and closes the writer and the stream,
            // in that order.
            DateTime RECORD_DATE = new DateTime();
             string pEventName = "";
             string pWho = "";
             ulong pId = 0;
             int record_key = 0;
            string pRec = "";
            

            //---------------------Процедура выбора ----------------------
            //1) Открываем LogFile

            DateTime dt1 = DateTime.Now;
            // At 14:05:09, for example, the path becomes pDirPrint + 'LogFile_14_05_09_.txt'.
            // pDirPrint is concatenated directly, so it must end with its own separator. The name
            // carries only the time of day, so the same second on another day gives the same name.
            string newDir = dt1.ToString("HH_mm_ss");
            string dirPath = pDirPrint + "LogFile_" + newDir + "_.txt";

            FileStream fs = null;

            // OpenOrCreate opens an existing file of that name instead of failing. The stream is
            // created before the try block, so a failure here leaves nothing open.
            fs = new FileStream(dirPath, FileMode.OpenOrCreate, FileAccess.Write);
            // Code page 1251 is Windows Cyrillic, so the Russian event and user texts are written
            // as single bytes.
            StreamWriter file = new StreamWriter(fs, System.Text.Encoding.GetEncoding(1251));

            //2) Читаем DB
            SqlConnection myConnection = new SqlConnection(connectionString);


            //2) Выбираем данные
            SqlCommand myCommand = new SqlCommand("valtavanSP_READ_LOG_FOR_PRINT", myConnection);
            myCommand.CommandType = CommandType.StoredProcedure;
            myCommand.Parameters.Add(new SqlParameter("@parID_USER", SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_USER"].Value = lnID_USER;

            //3) Заполняем файл
            try
            {
                //3.1) Читаем и формируем строку для печати
                myConnection.Open();                

                SqlDataReader myReader = myCommand.ExecuteReader();                

                while (myReader.Read())
                {
                    RECORD_DATE = myReader.GetDateTime(0);
                    pEventName = myReader.GetString(1);
                    pWho = myReader.GetString(2);
                    pId = (ulong)myReader.GetInt64(3);
                    record_key = myReader.GetInt32(4);

                    // Convert.ToString formats the date using the current culture. A line then
                    // reads as date = event = who = 42 = 7 for id 42 and key 7.
                    pRec = Convert.ToString(RECORD_DATE);
                    pRec += " = " + pEventName + " = " + pWho + " = " + Convert.ToString(pId) + " = " + Convert.ToString(record_key);

                    file.WriteLine(pRec);
                }

                myReader.Close();
            }

            catch (SqlException e)
            {
                // Lines already written stay in the file, because the finally block below still
                // flushes the writer.
                throw new ApplicationException("ReadUser error." + e.Message);
            }

            finally
            {
                // The connection closes first. Then Flush pushes buffered lines to the file, and
                // closing the writer also closes fs, so the later fs.Close does nothing more.
                myConnection.Close();
                
                file.Flush(); // сбросить из потока в файл
                file.Close();

                fs.Close();                
            }

        }
        #endregion
    }
}
