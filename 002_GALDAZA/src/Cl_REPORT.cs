/*
 * Produces text reports and fills Word report templates for the application. Two methods write
 * plain-text files: one lists a user's log, the other describes a procedure's operations, inputs
 * and outputs. The template path runs through an XML catalog, Patterns.xml, kept in one of three
 * site folders. The ReadNameWordTamplate variants give a pattern's Word file name,
 * ReadListBM_From_Template lists the bookmarks in that .docx, and the ReadRollBookmark variants
 * pair each bookmark with a Kind and Type from the catalog. ReadRollRow then turns one bookmark
 * into text lines, which can come from SQL with placeholders filled by ReplaceParameterVolume. All
 * members are static and share no state, and each call reopens the files it needs.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;
using System.Xml.Linq;
using System.Linq;
using DocumentFormat.OpenXml; // для OpenXmlElement
using DocumentFormat.OpenXml.Packaging; //for WordprocessingDocument
using DocumentFormat.OpenXml.Wordprocessing; // для Body
using DocumentFormat.OpenXml.Drawing; // для Drawing

using System.Drawing.Printing;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using System.Data.OleDb;

namespace GaldaZa
{
    /// <summary>
    /// A stateless holder of static helpers. The catalog readers wrap any failure in an
    /// ApplicationException. Its message holds a label and the ATT stage that was reached, so the
    /// stage number shows which step failed.
    /// </summary>
    public class Cl_REPORT
    {
        /// <summary>
        /// Заполнить текстом закладку Bookmark в документе Open XML
        /// </summary>
        /// <param name="bookmarkStart"></param>
        /// <param name="text"></param>
        public static void ReplaceInBookmark(DocumentFormat.OpenXml.Wordprocessing.BookmarkStart bookmarkStart, string text)
        {
            // Walks the siblings that follow the start marker inside the same parent and deletes
            // each one until the first BookmarkEnd. For example, Start, Run("old"), Run("x"), End
            // becomes Start, End. If the end marker is not a sibling, the loop runs to the end of
            // the parent and removes everything after the start.
            DocumentFormat.OpenXml.OpenXmlElement element = bookmarkStart.NextSibling();
            while (element != null && !(element is DocumentFormat.OpenXml.Wordprocessing.BookmarkEnd))
            {
                // The next sibling is taken before Remove, because a detached element no longer
                // has siblings to step to.
                DocumentFormat.OpenXml.OpenXmlElement next = element.NextSibling();
                element.Remove();
                element = next;
            }
            // The new run has no run properties, so the text takes the paragraph and style
            // formatting, not the formatting of the removed runs.
            DocumentFormat.OpenXml.Wordprocessing.Run r = new DocumentFormat.OpenXml.Wordprocessing.Run(
                new DocumentFormat.OpenXml.Wordprocessing.Text(text));
            // Inserting right after the start marker puts the run between the start and end
            // markers. The text therefore sits inside the bookmark, and a later call can replace
            // it again.
            bookmarkStart.Parent.InsertAfter(r, bookmarkStart);
        }

        /// <summary>
        /// Writes the log rows that the stored procedure returns for one user into a time-stamped
        /// text file, one line per row.
        /// </summary>
        public static void MAKE_REPORT_FOR_PROC(string pConnectionString, Int64 lnID_USER)
        {
            // Holders for the five log columns, reassigned for every row read.
            DateTime Date_STR;
            string Code_Oper1 = "";
            string Code_Post1 = "";
            UInt64 Code_Object1 = 0;
            int Object_Type1 = 0;
            // Заполнить данные из лога и сформировать файл на сеовере
            string FileName = @"D:\NORRADEX_REPORT\DIR_REPORT\";
            FileStream _file = null;
            DateTime dt = DateTime.Now;
            // The name holds only hours, minutes and seconds. For example, 14:05:09 gives
            // LogFile_14_05_09_.txt, so runs at the same second on different days produce the same
            // file name.
            string _str = dt.ToString("HH_mm_ss");
            string pFileName = FileName + "LogFile_" + _str + @"_.txt";
            Directory.CreateDirectory(FileName);
            // OpenOrCreate opens an existing file of the same name without truncating it, so the
            // new lines are written over the start of its old content.
            _file = new FileStream(pFileName, FileMode.OpenOrCreate, FileAccess.Write);
            // Code page 1251 (Windows Cyrillic) writes Russian text as single bytes. Anything that
            // reads the file must decode it with the same code page.
            StreamWriter _write = new StreamWriter(_file, Encoding.GetEncoding(1251));
            SqlConnection mySelectQuery = new SqlConnection(pConnectionString);
            // The procedure takes the user id as a bigint. The reader below expects result columns
            // in this order: a date, two strings, a bigint and an int.
            SqlCommand myCommand = new SqlCommand("valtavanSP_READ_LOG_FOR_PRINT", mySelectQuery);
            myCommand.CommandType = CommandType.StoredProcedure;
            myCommand.Parameters.Add(new SqlParameter("@parID_USER", System.Data.SqlDbType.BigInt, 8));
            myCommand.Parameters["@parID_USER"].Value = lnID_USER;

            
            try
            {
                mySelectQuery.Open();
                SqlDataReader myReader = myCommand.ExecuteReader();
                while (myReader.Read())
                {
                    // The typed getters require these exact column types and throw on a database
                    // NULL. Such an exception is not a SqlException, so it leaves through the
                    // finally block unwrapped.
                    Date_STR = myReader.GetDateTime(0);
                    Code_Oper1 = myReader.GetString(1);
                    Code_Post1 = myReader.GetString(2);
                    Code_Object1 = (UInt64)myReader.GetInt64(3);
                    Object_Type1 = myReader.GetInt32(4);
                    // Fields are joined with " = ", and the date uses the current culture's
                    // default format. A row (date, "A1", "P2", 17, 1) becomes "<date> = A1 = P2 =
                    // 17 = 1".
                    string Str_Out = Convert.ToString(Date_STR) + " = " + Code_Oper1 + " = " + Code_Post1 + " = " +
                                    Convert.ToString(Code_Object1) + " = " + Convert.ToString(Object_Type1);
                    _write.WriteLine(Str_Out);
                }//while
                // The reader is closed here, before the finally block closes the connection.
                myReader.Close();

            }
            catch (SqlException mySqlException)
            {
                // Only a SqlException is rewrapped, with its message appended after "ReadUser
                // error."; any other exception propagates unchanged.
                throw new ApplicationException("ReadUser error."
                    + mySqlException.Message);
            }
            finally
            {
                // This runs on success and on failure, so the connection, writer and file are
                // released even when the query throws. A partly written file keeps whatever lines
                // are flushed here.
                mySelectQuery.Close();
                _write.Flush();
                _write.Close();
                _file.Close();
            }
        } //MAKE_REPORT_FOR_PROC

        /// <summary>
        /// Writes a text description of procedure sID_PROC in four titled sections: operations,
        /// conditional operations, inputs and outputs. Each listed object's attributes are fetched
        /// by id on their own, so the method makes one database read per object plus one per
        /// section list. The result is saved as descript_&lt;proc&gt;_&lt;post&gt;.txt.
        /// </summary>
        public static void MAKE_FILE_description_FOR_operation(string pConnectionString, string sID_PROC, string sID_POST,
                                                        string pDirRootSite)
        {
            // lnID and OBJECT_KOD are reused by all four sections to hold the current object's id
            // and kind code.
            long lnID = 0;
            int OBJECT_KOD = 0; 
            string Str_Out = "";
            // Every output line is collected in memory, and nothing is written until all four
            // sections are built. If any fetch throws, an earlier file for the same procedure and
            // post stays untouched.
            List<string> LIST_RESULT = new List<string>();
            

            //#2 ********************** Список всех операций процедуры ***************************
            // Прочесть список Id для объекта OPERATION c заданным паттерном по условию
            List<Cl_RowNameId> LIST_OPERATION = Cl_FORMATION_LIST.ReadRollBO_TYPE_1(sID_PROC, pConnectionString);
            // A line of three spaces works as a spacer and is added before each section header and
            // before each object's block.
            Str_Out = "   ";
            LIST_RESULT.Add(Str_Out);
            Str_Out = "";
            Str_Out = "ОПЕРАЦИИ";
            LIST_RESULT.Add(Str_Out);
            CL_ATTR_BO TEMP_ATTRIB_BO;
            foreach (Cl_RowNameId rowRez_1 in LIST_OPERATION)
            {
                String id_NAME_OBJECT = (String)rowRez_1.propNameObj;
                lnID = (Int64)rowRez_1.propIdObj;
                Str_Out = "   ";
                LIST_RESULT.Add(Str_Out);
                // Считать все атрибуты для объетов
                TEMP_ATTRIB_BO = ReadBD.TAKE_ATTRIB_BO(pConnectionString, lnID);
                Str_Out = "";
                Str_Out = "Номер операции - " + TEMP_ATTRIB_BO.propNUMBER_OPERATION;
                LIST_RESULT.Add(Str_Out);
                LIST_RESULT.Add(TEMP_ATTRIB_BO.propNAME_BO);
                LIST_RESULT.Add(TEMP_ATTRIB_BO.propDESCRIPTION);
                TimeSpan _MIN_TIME = TEMP_ATTRIB_BO.propMIN_TIME;
                TimeSpan _MAX_TIME = TEMP_ATTRIB_BO.propMAX_TIME;
                // The TimeSpan becomes a DateTime from its ticks only so it can be formatted as
                // hours and minutes. Durations of a day or more lose the days: 25 h 30 min prints
                // 01:30. A negative span makes the DateTime constructor throw.
                System.DateTime timeDate_Min = new DateTime(_MIN_TIME.Ticks);
                string _MIN_TIME_STR = timeDate_Min.ToString("HH:mm");
                System.DateTime timeDate_Max = new DateTime(_MAX_TIME.Ticks);
                string _MAX_TIME_STR = timeDate_Max.ToString("HH:mm");
                Str_Out = "";
                Str_Out = "Минимальная нормативная длительность выполнения операции (час:мин) - " + _MIN_TIME_STR;
                LIST_RESULT.Add(Str_Out);
                Str_Out = "";
                Str_Out = "Максимальная нормативная длительность выполнения операции (час:мин) - " + _MAX_TIME_STR;
                LIST_RESULT.Add(Str_Out);
            }
            //#3.2 ***************** Список условных операций процедуры ***************************************
            // Прочесть списки Id для объекта OPERATION_IF c заданным паттерном по условию
            List<Cl_RowNameId> LIST_OPERATION_IF = Cl_FORMATION_LIST.ReadRollBO_TYPE_2_3(sID_PROC, pConnectionString);
            Str_Out = "   ";
            LIST_RESULT.Add(Str_Out);
            Str_Out = "";
            Str_Out = "УСЛОВНЫЕ ОПЕРАЦИИ";
            LIST_RESULT.Add(Str_Out);
            foreach (Cl_RowNameId rowRez_1 in LIST_OPERATION_IF)
            {
                String id_NAME_OBJECT = (String)rowRez_1.propNameObj;
                lnID = (Int64)rowRez_1.propIdObj;
                Str_Out = "   ";
                LIST_RESULT.Add(Str_Out);
                // Считать все атрибуты для объетов
                CL_ATTR_IF TEMP_ATTRIB_IF = ReadBD.TAKE_ATTRIB_IF(pConnectionString, lnID);
                Str_Out = "";
                Str_Out = "Номер операции - " + TEMP_ATTRIB_IF.propNUMBER_OPERATION;
                LIST_RESULT.Add(Str_Out);
                LIST_RESULT.Add(TEMP_ATTRIB_IF.propNAME_BO);
                LIST_RESULT.Add(TEMP_ATTRIB_IF.propDESCRIPTION);
                Str_Out = "";
                // The probability is printed as stored, through Convert.ToString with the current
                // culture, with no rounding or percent sign added.
                Str_Out = "Вероятность в процентах варианта <Да> - " + Convert.ToString(TEMP_ATTRIB_IF.propPROBABILITY_YES);
                LIST_RESULT.Add(Str_Out);
                TimeSpan _MIN_TIME = TEMP_ATTRIB_IF.propMIN_TIME;
                TimeSpan _MAX_TIME = TEMP_ATTRIB_IF.propMAX_TIME;
                System.DateTime timeDate_Min = new DateTime(_MIN_TIME.Ticks);
                string _MIN_TIME_STR = timeDate_Min.ToString("HH:mm");
                System.DateTime timeDate_Max = new DateTime(_MAX_TIME.Ticks);
                string _MAX_TIME_STR = timeDate_Max.ToString("HH:mm");
                Str_Out = "";
                Str_Out = "Минимальная нормативная длительность выполнения операции (час:мин) - " + _MIN_TIME_STR;
                LIST_RESULT.Add(Str_Out);
                Str_Out = "";
                Str_Out = "Максимальная нормативная длительность выполнения операции (час:мин) - " + _MAX_TIME_STR;
                LIST_RESULT.Add(Str_Out);
            }
            //#4.5, #6.7 **************** Список входов события выходов событий процедуры ***************************
            //TEMP_ATTR_EVENT
            List<Cl_RowNameIdKod> LIST_TEMP_ATTR_EVENT_1 =
                Cl_FORMATION_LIST.ReadRollBO_TYPE_4_5(sID_PROC, pConnectionString);
            Str_Out = "   ";
            LIST_RESULT.Add(Str_Out);
            Str_Out = "";
            Str_Out = "ВХОДЫ ПРОЦЕДУРЫ";
            LIST_RESULT.Add(Str_Out);
            foreach (Cl_RowNameIdKod rowRez_1 in LIST_TEMP_ATTR_EVENT_1)
            {
                String id_NAME_OBJECT = (String)rowRez_1.propNameObj;
                lnID = (Int64)rowRez_1.propIdObj;
                OBJECT_KOD = (Int32)rowRez_1.propKodObj;
                Str_Out = "   ";
                LIST_RESULT.Add(Str_Out);
                // Kind code 4 selects the plain input attribute set. Every other code that
                // ReadRollBO_TYPE_4_5 returns is read as a timed input. Both kinds print the same
                // three lines.
                if (OBJECT_KOD == 4)
                {
                    // Считать все атрибуты для объетов
                    CL_ATTR_EVENT_INPUT TEMP_INPUT_SINHR = ReadBD.TAKE_ATTRIB_EVENT_INPUT(pConnectionString, lnID);
                    Str_Out = "";
                    Str_Out = "Номер операции - " + TEMP_INPUT_SINHR.propNUMBER_OPERATION;
                    LIST_RESULT.Add(Str_Out);
                    Str_Out = "";
                    Str_Out = "Вход - " + TEMP_INPUT_SINHR.propNAME_BO;
                    LIST_RESULT.Add(Str_Out);
                    LIST_RESULT.Add(TEMP_INPUT_SINHR.propDESCRIPTION);
                } else
                {
                    // Считать все атрибуты для объетов
                    CL_ATTR_EVENT_TIME TEMP_INPUT_SINHR_TIME = ReadBD.TAKE_ATTRIB_EVENT_TIME(pConnectionString, lnID);
                    Str_Out = "";
                    Str_Out = "Номер операции - " + TEMP_INPUT_SINHR_TIME.propNUMBER_OPERATION;
                    LIST_RESULT.Add(Str_Out);
                    Str_Out = "";
                    Str_Out = "Вход - " + TEMP_INPUT_SINHR_TIME.propNAME_BO;
                    LIST_RESULT.Add(Str_Out);
                    LIST_RESULT.Add(TEMP_INPUT_SINHR_TIME.propDESCRIPTION);
                }
            }
            
            //TEMP_ATTR_EVENT
            List<Cl_RowNameIdKod> LIST_TEMP_ATTR_EVENT_2 = 
                                Cl_FORMATION_LIST.ReadRollBO_TYPE_6_7(sID_PROC, pConnectionString);
            Str_Out = "   ";
            LIST_RESULT.Add(Str_Out);
            Str_Out = "";
            Str_Out = "ВЫХОДЫ ПРОЦЕДУРЫ";
            LIST_RESULT.Add(Str_Out);
            foreach (Cl_RowNameIdKod rowRez_1 in LIST_TEMP_ATTR_EVENT_2)
            {
                String id_NAME_OBJECT = (String)rowRez_1.propNameObj;
                lnID = (Int64)rowRez_1.propIdObj;
                OBJECT_KOD = (Int32)rowRez_1.propKodObj;
                Str_Out = "   ";
                LIST_RESULT.Add(Str_Out);
                // Code 6 is read as a plain output and any other code as a timed output. Both
                // print the name with no "Вход - " prefix, unlike the inputs section, and then the
                // delay bounds.
                if (OBJECT_KOD == 6)
                {
                    // Считать все атрибуты для объетов
                    CL_ATTR_EVENT_OUTPUT TEMP_OUTPUT_SINHR = ReadBD.TAKE_ATTRIB_EVENT_OUTPUT(pConnectionString, lnID);
                    Str_Out = "";
                    Str_Out = "Номер операции - " + TEMP_OUTPUT_SINHR.propNUMBER_OPERATION;
                    LIST_RESULT.Add(Str_Out);
                    Str_Out = "";
                    Str_Out = TEMP_OUTPUT_SINHR.propNAME_BO;
                    LIST_RESULT.Add(Str_Out);
                    LIST_RESULT.Add(TEMP_OUTPUT_SINHR.propDESCRIPTION);
                    // Delays go through the same tick-based HH:mm formatting as durations, so the
                    // same day-wrap rule applies.
                    TimeSpan _MAX_TIME = TEMP_OUTPUT_SINHR.propDELAY_MAX;
                    TimeSpan _MIN_TIME = TEMP_OUTPUT_SINHR.propDELAY_MIN;
                    System.DateTime timeDate_Max = new DateTime(_MAX_TIME.Ticks);
                    string _MAX_TIME_STR = timeDate_Max.ToString("HH:mm");
                    System.DateTime timeDate_Min = new DateTime(_MIN_TIME.Ticks);
                    string _MIN_TIME_STR = timeDate_Min.ToString("HH:mm");
                    Str_Out = "";
                    Str_Out = "Минимальная нормативная задержка передачи события (час:мин) - " + _MIN_TIME_STR;
                    LIST_RESULT.Add(Str_Out);
                    Str_Out = "";
                    Str_Out = "Максимальная нормативная задержка передачи события (час:мин) - " + _MAX_TIME_STR;
                    LIST_RESULT.Add(Str_Out);
                    
                } else
                {
                    // Считать все атрибуты для объетов
                    CL_ATTR_EVENT_OUT_TIME TEMP_OUTPUT_SINHR = ReadBD.TAKE_ATTR_EVENT_OUT_TIME(pConnectionString, lnID);
                    Str_Out = "";
                    Str_Out = "Номер операции - " + TEMP_OUTPUT_SINHR.propNUMBER_OPERATION;
                    LIST_RESULT.Add(Str_Out);
                    Str_Out = "";
                    Str_Out = TEMP_OUTPUT_SINHR.propNAME_BO;
                    LIST_RESULT.Add(Str_Out);
                    LIST_RESULT.Add(TEMP_OUTPUT_SINHR.propDESCRIPTION);
                    // Целочисленыый признак TYPE_DELAY	(0 - задание постоянного значения, 1 - задание интервала)
                    Int32 TYPE_DELAY = TEMP_OUTPUT_SINHR.propTYPE_DELAY;
                    TimeSpan _MAX_TIME = TEMP_OUTPUT_SINHR.propDELAY_MAX;
                    TimeSpan _MIN_TIME = TEMP_OUTPUT_SINHR.propDELAY_MIN;
                    System.DateTime timeDate_Max = new DateTime(_MAX_TIME.Ticks);
                    string _MAX_TIME_STR = timeDate_Max.ToString("HH:mm");
                    System.DateTime timeDate_Min = new DateTime(_MIN_TIME.Ticks);
                    string _MIN_TIME_STR = timeDate_Min.ToString("HH:mm");
                    Str_Out = "";
                    Str_Out = "Минимальная нормативная задержка передачи события (час:мин) - " + _MIN_TIME_STR;
                    LIST_RESULT.Add(Str_Out);
                    Str_Out = "";
                    Str_Out = "Максимальная нормативная задержка передачи события (час:мин) - " + _MAX_TIME_STR;
                    LIST_RESULT.Add(Str_Out);
                    
                }
            }
            // Сохранить файл
            FileStream _file = null;
            // pDirRootSite is joined directly, so it must end with a path separator.
            // App_Work_Folder must already exist, because no directory is created here.
            string DirPatterns = pDirRootSite + @"App_Work_Folder\";
            string pFileName = DirPatterns + "descript_" + sID_PROC + "_" +
                               sID_POST + @".txt";
            // Deleting first matters because OpenOrCreate does not truncate. Writing a shorter
            // text over an existing file would leave the old file's tail behind.
            if (File.Exists(pFileName))
            {
                File.Delete(pFileName);
            }
            _file = new FileStream(pFileName, FileMode.OpenOrCreate, FileAccess.Write);

            StreamWriter _write = new StreamWriter(_file, Encoding.GetEncoding(1251));
            // Lines are written in the order they were collected, each followed by the writer's
            // default line terminator, in code page 1251 as above.
            foreach (string stroka1 in LIST_RESULT)
            {
                _write.WriteLine(stroka1);
            }
            _write.Flush();
            _write.Close();
            _file.Close();
            LIST_RESULT = null;

        }

        /// <summary>
        /// Считать список закладок с UF объекта по выбранному шаблону паттерна
        /// </summary>
        /// <param name="pIdTemplate">ID паттерна</param>
        /// <param name="pDirRootSite">Корневая директория сайта</param>
        /// <param name="pNameWordTemplate">Имя файла Word - шаблона</param>
        /// <returns>Список классов Cl_BM(List<Cl_BM>) данные о закладках </returns>
        public static List<Cl_BM> ReadRollBookmark(string pIdTemplate, string pDirRootSite,
                                                   string pNameWordTemplate)
        {
            // ATT records the last stage reached and is reported in the error message. It is 1
            // before the try, 2 while reading the Word template and Patterns.xml, and 3 and 4
            // while locating the pattern. It stays 4 through the whole bookmark loop.
            int ATT = 1;
            XElement rootRezl = null; XDocument docDes = null;
            string DirPatterns = pDirRootSite + @"ReportPatterns\";
            string pFileName = DirPatterns + "Patterns.xml";
            // .docx is appended here, so pNameWordTemplate must be given without an extension.
            string pNameWordTamplate = pNameWordTemplate + ".docx";

            // Описываем возвращаемый список
            List<Cl_BM> curListBM = new List<Cl_BM>();
            try
            {
                ATT = 2;
                // Считать список закладок из шаблона WORD
                List<string> list_BM = ReadListBM_From_Template(pIdTemplate,
                                                DirPatterns, pNameWordTamplate);

                // Clearing XmlResolver stops DTDs and external entities in the catalog from being
                // fetched. Whitespace-only nodes are dropped before loading.
                XmlTextReader reader = new XmlTextReader(pFileName);
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                docDes = XDocument.Load(reader);
                reader.Close();
                ATT = 3;
                rootRezl = docDes.Root;
                ATT = 4;
                // Выбрали закладки УБС данной модели и процедуры
                XElement el = rootRezl.Descendants("Pattern")
                            .Where(pat => (string)pat.Attribute("id") == pIdTemplate)
                            .Single();
                foreach (string strBM in list_BM)
                {
                    var bmQuery = from elVers in el.Descendants("Bookmark")
                                  where (string)elVers.Attribute("Name") == strBM
                                  select elVers;
                    // A template bookmark with no catalog entry still gets a result entry,
                    // defaulting to Kind F and Type text, so every template bookmark is
                    // represented.
                    if (bmQuery.Count() == 0)
                    {
                        // Элемента не существует
                        Cl_BM _newBM = new Cl_BM();
                        _newBM.propNameBM = strBM;
                        _newBM.propKindBM = "F";
                        _newBM.propTypeBM = "text";
                        curListBM.Add(_newBM); 
                    } else
                    {
                        // When several catalog entries share the name, only the first counts. Its
                        // Name, Kind and Type attributes must all be present, or the access throws
                        // and is reported as stage 4.
                        var element = bmQuery.First();
                        Cl_BM _curBM = new Cl_BM();
                        _curBM.propNameBM = element.Attribute("Name").Value;
                        _curBM.propKindBM = element.Attribute("Kind").Value;
                        _curBM.propTypeBM = element.Attribute("Type").Value;
                        curListBM.Add(_curBM);
                    }
                }
            }
            catch (Exception exp)
            {
                string str1 = Convert.ToString(ATT);
                // The label says ReadRollTemplate, not this method's name, and only the inner
                // message text is kept; the caught exception is not attached as an inner
                // exception.
                throw new ApplicationException("ReadRollTemplate: " + str1 + " error.>>"
                                               + exp.Message);
            }
            return curListBM;
        }

        /// <summary>
        /// Считать список закладок с UF объекта по выбранному шаблону паттерна
        /// ---------- Для РУКОВОДСТВА ---------------
        /// </summary>
        /// <param name="pIdTemplate">ID паттерна</param>
        /// <param name="pDirRootSite">Корневая директория сайта</param>
        /// <param name="pNameWordTemplate">Имя файла Word - шаблона</param>
        /// <returns>Список классов Cl_BM(List<Cl_BM>) данные о закладках </returns>
        public static List<Cl_BM> ReadRollBookmarkForManual(string pIdTemplate, 
                                                            string pDirRootSite,
                                                            string pNameWordTemplate)
        {
            // Same steps as ReadRollBookmark, but Patterns.xml and the .docx come from the site's
            // ManualPatterns folder. Errors carry the same ReadRollTemplate label, so the message
            // alone does not show which variant failed.
            int ATT = 1;
            XElement rootRezl = null; XDocument docDes = null;
            string DirPatterns = pDirRootSite + @"ManualPatterns\";
            string pFileName = DirPatterns + "Patterns.xml";
            string pNameWordTamplate = pNameWordTemplate + ".docx";

            // Описываем возвращаемый список
            List<Cl_BM> curListBM = new List<Cl_BM>();
            try
            {
                ATT = 2;
                // Считать список закладок из шаблона WORD
                List<string> list_BM = ReadListBM_From_Template(pIdTemplate,
                                                DirPatterns, pNameWordTamplate);

                XmlTextReader reader = new XmlTextReader(pFileName);
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                docDes = XDocument.Load(reader);
                reader.Close();
                ATT = 3;
                rootRezl = docDes.Root;
                ATT = 4;
                // Выбрали закладки УБС данной модели и процедуры
                XElement el = rootRezl.Descendants("Pattern")
                            .Where(pat => (string)pat.Attribute("id") == pIdTemplate)
                            .Single();
                foreach (string strBM in list_BM)
                {
                    var bmQuery = from elVers in el.Descendants("Bookmark")
                                  where (string)elVers.Attribute("Name") == strBM
                                  select elVers;
                    // As in ReadRollBookmark, a template bookmark the manual catalog does not list
                    // defaults to Kind F and Type text.
                    if (bmQuery.Count() == 0)
                    {
                        // Элемента не существует
                        Cl_BM _newBM = new Cl_BM();
                        _newBM.propNameBM = strBM;
                        _newBM.propKindBM = "F";
                        _newBM.propTypeBM = "text";
                        curListBM.Add(_newBM);
                    }
                    else
                    {
                        var element = bmQuery.First();
                        Cl_BM _curBM = new Cl_BM();
                        _curBM.propNameBM = element.Attribute("Name").Value;
                        _curBM.propKindBM = element.Attribute("Kind").Value;
                        _curBM.propTypeBM = element.Attribute("Type").Value;
                        curListBM.Add(_curBM);
                    }
                }
            }
            catch (Exception exp)
            {
                string str1 = Convert.ToString(ATT);
                throw new ApplicationException("ReadRollTemplate: " + str1 + " error.>>"
                                               + exp.Message);
            }
            return curListBM;
        }

        /// <summary>
        /// Считать список закладок с UF объекта по выбранному шаблону паттерна
        /// ---- РЕЗУЛЬТАТЫ МОДЕЛИРОВАНИЯ ----
        /// </summary>
        /// <param name="pIdTemplate">ID паттерна</param>
        /// <param name="pDirRootSite">Корневая директория сайта</param>
        /// <param name="pNameWordTemplate">Имя файла Word - шаблона</param>
        /// <returns>Список классов Cl_BM(List<Cl_BM>) данные о закладках </returns>
        public static List<Cl_BM> ReadRollBookmarkModeling(string pIdTemplate, 
                                                           string pDirRootSite,
                                                           string pNameWordTemplate)
        {
            // Same steps as ReadRollBookmark, reading from the site's ReportModeling folder, with
            // the same defaults and the same error label.
            int ATT = 1;
            XElement rootRezl = null; XDocument docDes = null;
            string DirPatterns = pDirRootSite + @"ReportModeling\";
            string pFileName = DirPatterns + "Patterns.xml";
            string pNameWordTamplate = pNameWordTemplate + ".docx";

            // Описываем возвращаемый список
            List<Cl_BM> curListBM = new List<Cl_BM>();
            try
            {
                ATT = 2;
                // Считать список закладок из шаблона WORD
                List<string> list_BM = ReadListBM_From_Template(pIdTemplate,
                                                DirPatterns, pNameWordTamplate);

                XmlTextReader reader = new XmlTextReader(pFileName);
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                docDes = XDocument.Load(reader);
                reader.Close();
                ATT = 3;
                rootRezl = docDes.Root;
                ATT = 4;
                // Выбрали закладки УБС данной модели и процедуры
                XElement el = rootRezl.Descendants("Pattern")
                            .Where(pat => (string)pat.Attribute("id") == pIdTemplate)
                            .Single();
                foreach (string strBM in list_BM)
                {
                    var bmQuery = from elVers in el.Descendants("Bookmark")
                                  where (string)elVers.Attribute("Name") == strBM
                                  select elVers;
                    // A template bookmark missing from the modeling catalog falls back to Kind F
                    // and Type text.
                    if (bmQuery.Count() == 0)
                    {
                        // Элемента не существует
                        Cl_BM _newBM = new Cl_BM();
                        _newBM.propNameBM = strBM;
                        _newBM.propKindBM = "F";
                        _newBM.propTypeBM = "text";
                        curListBM.Add(_newBM);
                    }
                    else
                    {
                        var element = bmQuery.First();
                        Cl_BM _curBM = new Cl_BM();
                        _curBM.propNameBM = element.Attribute("Name").Value;
                        _curBM.propKindBM = element.Attribute("Kind").Value;
                        _curBM.propTypeBM = element.Attribute("Type").Value;
                        curListBM.Add(_curBM);
                    }
                }
            }
            catch (Exception exp)
            {
                string str1 = Convert.ToString(ATT);
                throw new ApplicationException("ReadRollTemplate: " + str1 + " error.>>"
                                               + exp.Message);
            }
            return curListBM;
        }

        /// <summary>
        /// Прочесть имя файла Word из определённой Pattern
        /// </summary>
        /// <param name="pIdPattern">Id выбранного pattern</param>
        /// <param name="pDirRootSite">Путь к корневой директории сайта</param>
        /// <returns>Имя Word файла</returns>
        public static string ReadNameWordTamplate(string pIdPattern, string pDirRootSite)
        {
            // Loads Patterns.xml from ReportPatterns and returns the Name attribute of the one
            // Pattern whose id matches. ATT stages mean the same as in the bookmark readers.
            int ATT = 1;
            XElement rootRezl = null; XDocument docDes = null;
            string DirPatterns = pDirRootSite + @"ReportPatterns\";
            string pFileName = DirPatterns + "Patterns.xml";
            try
            {
                ATT = 2;
                XmlTextReader reader = new XmlTextReader(pFileName);
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                docDes = XDocument.Load(reader);
                reader.Close();
                ATT = 3;
                rootRezl = docDes.Root;
                ATT = 4;
                // Выбрали закладки УБС данной модели и процедуры
                XElement el = rootRezl.Descendants("Pattern")
                            .Where(pat => (string)pat.Attribute("id") == pIdPattern)
                            .Single();
                // A Pattern without a Name attribute throws here, and the error surfaces as stage
                // 4.
                string nameol = el.Attribute("Name").Value;
                return nameol;
            }
            catch (Exception exp)
            {
                string str1 = Convert.ToString(ATT);
                throw new ApplicationException("ReadNameWordTamplate: " + str1 + " error.>>"
                                               + exp.Message);
            }
        }

        /// <summary>
        /// Прочесть имя файла Word из определённой Pattern
        /// ---------- Для РУКОВОДСТВА ----------
        /// </summary>
        /// <param name="pIdPattern">Id выбранного pattern</param>
        /// <param name="pDirRootSite">Путь к корневой директории сайта</param>
        /// <returns>Имя Word файла</returns>
        public static string ReadNameWordTamplateForManual(string pIdPattern, string pDirRootSite)
        {
            // Same lookup as ReadNameWordTamplate, reading the catalog in ManualPatterns. Errors
            // use the ReadNameWordTamplate label as well.
            int ATT = 1;
            XElement rootRezl = null; XDocument docDes = null;
            string DirPatterns = pDirRootSite + @"ManualPatterns\";
            string pFileName = DirPatterns + "Patterns.xml";
            try
            {
                ATT = 2;
                XmlTextReader reader = new XmlTextReader(pFileName);
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                docDes = XDocument.Load(reader);
                reader.Close();
                ATT = 3;
                rootRezl = docDes.Root;
                ATT = 4;
                // Выбрали закладки УБС данной модели и процедуры
                XElement el = rootRezl.Descendants("Pattern")
                            .Where(pat => (string)pat.Attribute("id") == pIdPattern)
                            .Single();
                // A missing Name attribute on the matched Pattern is reported as stage 4.
                string nameol = el.Attribute("Name").Value;
                return nameol;
            }
            catch (Exception exp)
            {
                string str1 = Convert.ToString(ATT);
                throw new ApplicationException("ReadNameWordTamplate: " + str1 + " error.>>"
                                               + exp.Message);
            }
        }

        /// <summary>
        /// Прочесть имя файла Word из определённой Pattern
        /// ------ РЕЗУЛЬТАТЫ МОДЕЛИРОВАНИЯ ------
        /// </summary>
        /// <param name="pIdPattern">Id выбранного pattern</param>
        /// <param name="pDirRootSite">Путь к корневой директории сайта</param>
        /// <returns>Имя Word файла</returns>
        public static string ReadNameWordTamplateModel(string pIdPattern, string pDirRootSite)
        {
            // Same lookup as ReadNameWordTamplate, reading the catalog in ReportModeling, with the
            // same error label.
            int ATT = 1;
            XElement rootRezl = null; XDocument docDes = null;
            string DirPatterns = pDirRootSite + @"ReportModeling\";
            string pFileName = DirPatterns + "Patterns.xml";
            try
            {
                ATT = 2;
                XmlTextReader reader = new XmlTextReader(pFileName);
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                docDes = XDocument.Load(reader);
                reader.Close();
                ATT = 3;
                rootRezl = docDes.Root;
                ATT = 4;
                // Выбрали закладки УБС данной модели и процедуры
                XElement el = rootRezl.Descendants("Pattern")
                            .Where(pat => (string)pat.Attribute("id") == pIdPattern)
                            .Single();
                string nameol = el.Attribute("Name").Value;
                return nameol;
            }
            catch (Exception exp)
            {
                string str1 = Convert.ToString(ATT);
                throw new ApplicationException("ReadNameWordTamplate: " + str1 + " error.>>"
                                               + exp.Message);
            }
        }

        /// <summary>
        /// Считать список закладок из шаблона WORD
        /// </summary>
        /// <param name="pIdTemplate">ID паттерна</param>
        /// <param name="DirPatterns">Директория с шаблонами</param>
        /// <param name="NameWordTemplate">Имя файла Word - шаблона</param>
        /// <returns>Список, List<string> </returns>
        public static List<string> ReadListBM_From_Template(string pIdTemplate,
                                        string DirPatterns, string NameWordTemplate)
        {
            // ATT is set to 2 before the file is opened and never advanced, so every failure here
            // is reported as stage 2, whether the file is missing or is not a Word package.
            int ATT = 1;
            // Чтение шаблона 
            string pPath = DirPatterns + NameWordTemplate;
            List<string> listBM_Local = new List<string>();
            try
            {
                ATT = 2;
                // The package is opened with editing allowed, so the file must be writable and not
                // held open elsewhere. The using block closes it before the list is returned.
                using (DocumentFormat.OpenXml.Packaging.WordprocessingDocument package = 
                                    DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(pPath, true))
                { 
                    Body body = package.MainDocumentPart.Document.Body;
                    // Only bookmarks in the main document body are listed, in document order.
                    // Bookmarks in headers, footers or notes live in other parts and are not seen.
                    foreach (BookmarkStart bm in body.Descendants<DocumentFormat.OpenXml.Wordprocessing.BookmarkStart>())
                    {
                        listBM_Local.Add(bm.Name);
                    }
                }
                return listBM_Local;
            }
            catch (Exception exp)
            {
                string str1 = Convert.ToString(ATT);
                throw new ApplicationException("ReadListBM_From_Template: " + str1 + " error.>>"
                                               + exp.Message);
            }
        }

        /// <summary>
        /// Получить путь к шаблону из файла Patterns.xml
        /// </summary>
        /// <param name="pIdTemplate"></param>
        /// <returns></returns>
        public static string GetPuthTemplate(string pIdTemplate)
        {
            // Maps a pattern's template into the configured template folder. The file name from
            // the pattern's Path element is kept, and its directory is replaced by FolderTemplate.
            int ATT = 1;
            XElement rootRezl = null; XDocument docDes = null;
            string rezult = "";
            // Both settings are read before the try block. A missing DirPatterns or FolderTemplate
            // key raises the configuration reader's own exception, without the GetPuthTemplate
            // prefix.
            AppSettingsReader confReader = new AppSettingsReader();
            // Папка с Паттерами
            string DirPatterns = (string)confReader.GetValue("DirPatterns", typeof(string));
            // Путь к файлу с XML-файлом Простых Паттернов
            string pFileName = DirPatterns + "Patterns.xml";
            // Папка с Шаблонами
            string FolderTemplate = (string)confReader.GetValue("FolderTemplate", typeof(string));
            List<string> listSystemBM = new List<string>();
            try
            {
                ATT = 2;
                XmlTextReader reader = new XmlTextReader(pFileName);
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                docDes = XDocument.Load(reader);
                reader.Close();
                ATT = 3;
                rootRezl = docDes.Root;
                ATT = 4;
                // Выбрали закладки УБС данной модели и процедуры
                XElement el = rootRezl.Descendants("Pattern")
                            .Where(pat => (string)pat.Attribute("id") == pIdTemplate)
                            .Single();
                // A missing Path element gives null, which makes the FileInfo constructor throw;
                // this is reported as stage 4.
                XElement bmQuery = el.Element("Path");
                string valueBm = (string)bmQuery;
                // Это полный путь файла шалона !!
                FileInfo tempInfo = new FileInfo(valueBm);
                // Только имя фала !!!
                string tempStr = tempInfo.Name;
                rezult = FolderTemplate + tempStr;
                // Trim removes whitespace only at the two ends of the joined string, such as a
                // trailing newline left after the file name by the XML text.
                return rezult.Trim();
            }
            catch (Exception exp)
            {
                string str1 = Convert.ToString(ATT);
                throw new ApplicationException("GetPuthTemplate: " + str1 + " error.>>"
                                               + exp.Message);
            }
        }

        /// <summary>
        /// Считать значения закладок с UF объекта 
        /// </summary>
        /// <param name="pIdPattern">ID паттерна</param>
        /// <param name="nameBM">Имя закладки</param>
        /// <param name="typeBM">Тип закладки</param>
        /// <param name="pDirPatterns">Директория с паттернами</param>
        /// <param name="pConnectionString">Строка соединения с БД</param>
        /// <param name="LIST_PARAMETER">Список параметров для SQL Server</param>
        /// <returns>Список приращения строк List<string> </returns>
        public static List<string> ReadRollRow(string pIdPattern, string nameBM, string typeBM,
                              string pDirPatterns, string pConnectionString,
                              List<CL_Parameter> LIST_PARAMETER)
        {
            // Stages: 5 while finding the Bookmark, 7 when picking it, 8 for text, 9 and 10 for
            // file, 11 to 14 for sql (with 121 to 124 inside the data fetch), and 15 for any other
            // type.
            int ATT = 1;
            XElement rootRezl = null; XDocument docDes = null;
            string valueBm = "";
            string valueBmFromFile = "";
            string td_SQL = "";
            string pFileName = pDirPatterns + "Patterns.xml";

            // peRezult - список приращения результата;
            List<string> peRezult = new List<string>();
            try
            {
                ATT = 2;
                XmlTextReader reader = new XmlTextReader(pFileName);
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                docDes = XDocument.Load(reader);
                reader.Close();
                ATT = 3;
                rootRezl = docDes.Root;
                ATT = 4;
                // Выбрали закладки УБС данной модели и процедуры
                XElement el = rootRezl.Descendants("Pattern")
                            .Where(pat => (string)pat.Attribute("id") == pIdPattern)
                            .Single();
                ATT = 5;
                var bmQuery = el.Descendants("Bookmark")
                              .Where(elVers => (string)elVers.Attribute("Name") == nameBM);
                ATT = 6;
                // A bookmark the catalog does not describe gives one line of two spaces, not an
                // empty list, so the caller always gets a line to insert.
                if (bmQuery.Count() == 0)
                {
                    peRezult.Add("  ");
                    return peRezult;
                }
                ATT = 7;
                XElement eBM = bmQuery.First();
                // typeBM is compared exactly and case-sensitively. A value such as "Text" matches
                // no branch and falls through to the empty result at the end.
                if (typeBM == "text")
                {
                    ATT = 8;
                    // Casting an XElement to string joins all of its descendant text, so any
                    // markup nested inside the Bookmark element is flattened.
                    valueBm = (string)eBM;
                    peRezult.Add(valueBm);
                    return peRezult;
                }
                if (typeBM == "file")
                {
                    ATT = 9;
                    // Текст из внешнего файла, который используется для HTML кодирования
                    valueBm = (string)eBM;
                    // For type file, the element's text is a path to a text file, resolved against
                    // the current directory if relative. It is opened read-only and decoded as
                    // code page 1251.
                    FileStream file1 = new FileStream(valueBm, FileMode.Open, FileAccess.Read);
                    StreamReader stream1 = new StreamReader(file1, Encoding.GetEncoding(1251));
                    ATT = 10;
                    // Each line of the file becomes one result line, with its line terminator
                    // removed. An empty file gives an empty list.
                    while ((valueBmFromFile = stream1.ReadLine()) != null)
                    {
                        peRezult.Add(valueBmFromFile);
                    }
                    return peRezult;
                }
                // Динамический текст для SQL
                if (typeBM == "sql")
                {
                    ATT = 11;
                    td_SQL = (string)eBM;
                    // Placeholders in the stored SQL are replaced as text before execution. Values
                    // land in the query as they are, so any quotes a string literal needs must
                    // come from the pattern or the value.
                    string stringSQLOut = ReplaceParameterVolume(td_SQL, LIST_PARAMETER);

                    ATT = 12;
                    // Считать строки в дату сет - динамически
                    SqlDataAdapter queryToDataBase =
                        new SqlDataAdapter(stringSQLOut, pConnectionString);
                    ATT = 121;
                    DataSet myDataSet = new DataSet();
                    ATT = 122;
                    queryToDataBase.Fill(myDataSet);
                    ATT = 123;
                    // Tables[0] is the first result set. A query that returns no result set throws
                    // here as stage 123, and later result sets are loaded but not read.
                    DataTable myTable = myDataSet.Tables[0];
                    ATT = 124;
                    int col_Count = myTable.Columns.Count;

                    ATT = 13;
                    foreach (DataRow row1 in myTable.Rows)
                    {
                        ATT = 14;
                        string _str1 = "";
                        // Each column value is followed by " =", and a database NULL gives an
                        // empty string. The row (5, "abc", NULL) builds "5 =abc = =". TrimEnd then
                        // strips trailing '=' characters only, leaving "5 =abc = " with its
                        // trailing space.
                        for (int i = 0; i < col_Count; i++)
                        {
                            _str1 = _str1 + Convert.ToString(row1[i]) + " =";
                        }
                        valueBm = _str1;
                        UInt16 _len = (UInt16)(valueBm.Length);
                        valueBm = valueBm.TrimEnd(new char[] { '=' });
                        peRezult.Add(valueBm);
                    }
                    return peRezult;
                }
                // Any typeBM other than text, file or sql reaches here and returns an empty list.
                ATT = 15;
                return peRezult;
            }
            catch (Exception exp)
            {
                string str1 = Convert.ToString(ATT);
                throw new ApplicationException("ReadRollRow: " + str1 + " error.>>"
                                               + exp.Message);
            }
        }

        /// <summary>
        /// Заменить строку SQL
        /// </summary>
        /// <param name="stringSQL">Строка SQL</param>
        /// <param name="LIST_PARAMETER">Список со значениями REPLACE_String для SQL Server</param>
        /// <returns>Строка SQL</returns>
        public static string ReplaceParameterVolume(string stringSQL, List<CL_Parameter> LIST_PARAMETER)
        {
            // Applies the parameters in list order, replacing every occurrence of each name with
            // its value as plain text. An empty list returns the SQL unchanged.
            int _STR_Index = 0;
            string REPLACE_String = "";
            foreach (CL_Parameter rowTemp in LIST_PARAMETER)
            {
                string _nameParam = rowTemp.propNameParam;
                // IndexOf only decides whether to call Replace. The replacement covers every
                // occurrence, not only the one found.
                _STR_Index = (int)(stringSQL.IndexOf(_nameParam));
                if (_STR_Index > -1)
                {
                    REPLACE_String = rowTemp.propValueParam;
                    // Replacement is by substring and in sequence, so order matters. With @ID
                    // listed before @ID_USER, the text @ID_USER becomes <value of @ID>_USER, and
                    // the second entry no longer matches. A value that contains a later name is
                    // also replaced again.
                    stringSQL = stringSQL.Replace(_nameParam, REPLACE_String);
                }
            }
            return stringSQL;
        }

        /// <summary>
        /// Считать список из файла ParameterSetup.xml
        /// </summary>
        /// <returns>List<Cl_Param></returns>
        public static List<Cl_Param> ReadRollParameters()
        {
            // Loads ParameterSetup.xml from the configured DirPatterns folder and returns one
            // entry per Parameter element at any depth, in document order.
            int ATT = 1;
            XElement rootRezl = null;
            XDocument docDes = null;
            // read Configregation
            AppSettingsReader confReader = new AppSettingsReader();
            // The setting is read outside the try block, so a missing key is not reported with the
            // ReadRollParameters prefix.
            string DirPatterns = (string)confReader.GetValue("DirPatterns", typeof(string));
            string pFileName = DirPatterns + "ParameterSetup.xml";
            List<Cl_Param> returnParam = new List<Cl_Param>(); 
            try
            {
                ATT = 2;
                XmlTextReader reader = new XmlTextReader(pFileName);
                reader.XmlResolver = null;
                reader.WhitespaceHandling = WhitespaceHandling.None;
                docDes = XDocument.Load(reader);
                reader.Close();
                ATT = 3;
                rootRezl = docDes.Root;
                ATT = 4;
                var rootDB_UBS = from el in rootRezl.Descendants("Parameter")
                                 select el;
                foreach(XElement el in rootDB_UBS)
                {
                    Cl_Param _rowParam = new Cl_Param();
                    // The Name and SystemName attributes are required; a missing one throws and is
                    // reported as stage 4. CurrentValue is optional, and a missing element leaves
                    // the value null.
                    _rowParam.propNameParam = el.Attribute("Name").Value;
                    _rowParam.propMarkParam = el.Attribute("SystemName").Value;
                    XElement eBM = el.Element("CurrentValue");
                    _rowParam.propValueParam = (string)eBM;
                    returnParam.Add(_rowParam);
                }
                return returnParam;
            }
            catch (Exception exp)
            {

                string str1 = Convert.ToString(ATT);
                throw new ApplicationException("ReadRollParameters: " + str1 + " error.>>"
                                               + exp.Message);
            }
        }

        /// <summary>
        /// Вставка картинки вместо закладки в открытом документе
        /// </summary>
        /// <param name="document">Путь к документу</param>
        /// <param name="fileName">Путь к файлу картинки</param>
        public static void InsertAPicture(string document, string fileName)
        {
            // Opening with editing allowed means the image part and drawing added below are saved
            // back into the document when the using block disposes it.
            using (WordprocessingDocument wordprocessingDocument = WordprocessingDocument.Open(document, true))
            {
                MainDocumentPart mainPart = wordprocessingDocument.MainDocumentPart;
                // The part is always declared as JPEG, whatever the file's real format. It gets a
                // relationship id from the main part, and the drawing uses that id to point at the
                // image.
                ImagePart imagePart = mainPart.AddImagePart(ImagePartType.Jpeg);
                using (FileStream stream = new FileStream(fileName, FileMode.Open))
                {
                    // FeedData copies the file's bytes into the package part, and the image file
                    // is closed right after, before the drawing is built.
                    imagePart.FeedData(stream);
                }
                // The id is taken after the part is created and filled, because the drawing can
                // only reference a part that already exists.
                AddImageToBody(wordprocessingDocument, mainPart.GetIdOfPart(imagePart));
            }
        }

        /// <summary>
        /// Sub-procedure
        /// </summary>
        /// <param name="wordDoc">document</param>
        /// <param name="relationshipId">Relation Ships </param>
        private static void AddImageToBody(DocumentFormat.OpenXml.Packaging.WordprocessingDocument wordDoc, string relationshipId)
        {
            // Define the reference of the image.
            var element =
                 new Drawing(
                     new DocumentFormat.OpenXml.Drawing.Wordprocessing.Inline(
                         new DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent() { Cx = 990000L, Cy = 792000L },
                         new DocumentFormat.OpenXml.Drawing.Wordprocessing.EffectExtent()
                         {
                             LeftEdge = 0L,
                             TopEdge = 0L,
                             RightEdge = 0L,
                             BottomEdge = 0L
                         },
                         new DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties()
                         {
                             Id = (UInt32Value)1U,
                             Name = "Picture 1"
                         },
                         new DocumentFormat.OpenXml.Drawing.Wordprocessing.NonVisualGraphicFrameDrawingProperties(
                             new DocumentFormat.OpenXml.Drawing.GraphicFrameLocks() { NoChangeAspect = true }),
                         new DocumentFormat.OpenXml.Drawing.Graphic(
                             new DocumentFormat.OpenXml.Drawing.GraphicData(
                                 new DocumentFormat.OpenXml.Drawing.Pictures.Picture(
                                     new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureProperties(
                                         new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualDrawingProperties()
                                         {
                                             Id = (UInt32Value)0U,
                                             Name = "New Bitmap Image.jpg"
                                         },
                                         new DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureDrawingProperties()),
                                     new DocumentFormat.OpenXml.Drawing.Pictures.BlipFill(
                                         new DocumentFormat.OpenXml.Drawing.Blip(
                                             new DocumentFormat.OpenXml.Drawing.BlipExtensionList(
                                                 new DocumentFormat.OpenXml.Drawing.BlipExtension()
                                                 {
                                                     Uri = "{28A0092B-C50C-407E-A947-70E740481C1C}"
                                                 })
                                         )
                                         {
                                             // Embed ties the picture to the image through the
                                             // relationship id passed in, so the id must belong to
                                             // an image part of this document's main part.
                                             Embed = relationshipId,
                                             CompressionState =
                                             BlipCompressionValues.Print
                                         },
                                         new DocumentFormat.OpenXml.Drawing.Stretch(
                                             new DocumentFormat.OpenXml.Drawing.FillRectangle())),
                                     new DocumentFormat.OpenXml.Drawing.Pictures.ShapeProperties(
                                         new DocumentFormat.OpenXml.Drawing.Transform2D(
                                             new DocumentFormat.OpenXml.Drawing.Offset() { X = 0L, Y = 0L },
                                             new DocumentFormat.OpenXml.Drawing.Extents()
                                             { Cx = 990000L, Cy = 792000L }),
                                         new DocumentFormat.OpenXml.Drawing.PresetGeometry(
                                             new DocumentFormat.OpenXml.Drawing.AdjustValueList()
                                         )
                                         { Preset = DocumentFormat.OpenXml.Drawing.ShapeTypeValues.Rectangle }))
                             )
                             { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" })
                     )
                     {
                         // The fixed extent of 990000 by 792000 EMU sets the picture's size: at
                         // 360000 EMU per centimetre that is 2.75 cm by 2.2 cm. Stretch with
                         // FillRectangle scales whatever image the part holds to fill that box, so
                         // its pixel size and aspect ratio do not change the result.
                         DistanceFromTop = (UInt32Value)0U,
                         DistanceFromBottom = (UInt32Value)0U,
                         DistanceFromLeft = (UInt32Value)0U,
                         DistanceFromRight = (UInt32Value)0U,
                         EditId = "50D07946"
                     });
            // ищем закладку
            string nameBM = "pic1";
            // The target is fixed to the bookmark named pic1. First throws if the body has no
            // bookmark of that name.
            var pbookmarkStart =
                    wordDoc.MainDocumentPart.Document.Body.Descendants<BookmarkStart>().
                                                                  Where(b => (string)b.Name == nameBM).First();
            // NextSibling<Run> finds the first Run after the start marker and skips other kinds of
            // sibling. This run and the run after it must each exist and hold a Text child, or
            // these lines throw.
            var runAfterBookmarkStart = pbookmarkStart.NextSibling<DocumentFormat.OpenXml.Wordprocessing.Run>();
            (runAfterBookmarkStart.ChildElements.First<DocumentFormat.OpenXml.Wordprocessing.Text>()).Text = " ";
            // Both placeholder texts are overwritten with a single space, so the template's
            // placeholder words disappear while their runs stay in place.
            var newRun = runAfterBookmarkStart.NextSibling<DocumentFormat.OpenXml.Wordprocessing.Run>();
            (newRun.ChildElements.First<DocumentFormat.OpenXml.Wordprocessing.Text>()).Text = " ";
            // The drawing is appended inside the first run, after its space text, so the picture
            // appears inline at the bookmark's position in the paragraph.
            runAfterBookmarkStart.AppendChild(element);
        }

    }

}
