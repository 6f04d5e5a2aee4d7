/*
 * Builds a layered process plan as XML, starting from the processes triggered by a named event. It
 * then walks outward: each process's outgoing events lead to the processes those events start, and
 * every newly reached process goes into the next numbered layer. Each layer holds "proc" elements
 * plus the "in" and "out" event elements of those procs, and every event element gets its own id
 * from Cl_CommonFunc.GetIdentifier. The full variant reuses the stored plan's root element and
 * saves under user 1, while the partly variant reads per-user lists, starts from a new "vroot"
 * element and saves for the given user. After saving, both call three ReadBD Paint methods in a
 * fixed order, return 0, and catch only SqlException, which they rethrow as ApplicationException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Linq;


namespace GaldaZa
{
	public partial class WriteBD
	{

        //id# 2020-09-11
        public static long BUILD_PROCESS_BY_EVENT(String pConnectionString, Int64 pID_BP, Int64 pID_BOperation, String pName_Event )
        {
            // t1 is only a progress marker: it is set to 1 when the try begins, and its value is
            // put into the error message when a SqlException is caught.
            int t1;
            // iLink is the loop flag of the layer walk: 1 means the layer just built gained at
            // least one new proc, so that layer is kept and the walk goes on; 0 ends the walk.
            int iLink;

            XElement vXml;
            // vold is the id of the layer being read in the walk, and vnew (vold + 1) is the id of
            // the layer being built from it.
            int vold;
            int vnew;

            string sNumLayer;
            XElement prLayer;
            XElement prStepLayer;
            int lnIndexOf;

            // vListIdProc holds only the ids of the first-layer procs; it decides which start and
            // finish events go into layer 1.
            List<Int64> vListIdProc;
            // vListNew collects, for one out event, the procs just added to the next layer, so
            // that their own events can be added right after them.
            List<Int64> vListNew;

            List<CL_NAME_ROLE_ID> vListNameRoleProc;
            List<CL_PROC_EVENT> FinEvent;
            List<CL_PROC_EVENT> StartEvent;

            t1 = 0;
            iLink = 0;

            string nLayer1 = "";
            vold = 0;

            vXml = null;
            vListIdProc = null;
            vListNew = null;
            try
            {

                t1 = 1;

                // The three lists are read once here, and every layer below is built from these
                // in-memory lists without further reads.
                vListNameRoleProc = ReadBD.GET_LIST_BP(pConnectionString);
                StartEvent = ReadBD.GET_LIST_PROC_START_EVENT(pConnectionString);
                FinEvent = ReadBD.GET_LIST_PROC_FIN_EVENT(pConnectionString);

                string wsPlanProcess = ReadBD.READ_PLAN_PROCESS(pConnectionString);
                // Parse throws XmlException on text that is not well-formed XML; that is not a
                // SqlException, so it leaves the method unwrapped. Only the root element is kept
                // from the parsed plan: RemoveAll next drops all its attributes and children, so
                // the saved plan keeps just the root's name.
                vXml = XElement.Parse(wsPlanProcess);

                //Очистить от предыдущего результата
                vXml.RemoveAll();

                // vInd_Event is the visited set kept as a string of "=id" pieces; after procs 5
                // and 12 it is "=5=12". A proc counts as visited when "=id=" occurs in this string
                // with "=" appended. Searching for 1 in "=5=12=" finds nothing, while 12 is found.
                // The delimiters on both sides keep one id from matching inside a longer one.
                string vInd_Event = "";
                // vIndex only yields the first layer's id, "1"; later layer ids come from vold and
                // vnew.
                int vIndex = 0;
                //строим первый слой согласно поступления и процесса;
                vIndex++;
                nLayer1 = Convert.ToString(vIndex);

                XElement fXmlLayer = new XElement("layer",
                    new XAttribute("id", nLayer1)
                     );

                vListIdProc = new List<Int64>();

                {
                    // Layer 1 seeds the walk: every start-event row whose event name equals
                    // pName_Event puts its proc into this layer. If none match, the layer stays
                    // empty, the walk stops after one pass, and the saved plan holds one empty
                    // layer.
                    var vProcEvent = from item_s in StartEvent
                                     where
                                     (item_s.propEVENT == pName_Event)
                                     select item_s;


                    foreach (var el_PE in vProcEvent)
                    {
                        var vIdProc = el_PE.propIdProc;
                        string vsProcId = Convert.ToString(vIdProc);

                        // Single throws InvalidOperationException when the proc id has no row, or
                        // more than one, in vListNameRoleProc; that exception is not caught by
                        // this method.
                        var vNameOper = vListNameRoleProc.Where(el_P => el_P.propIdProc == vIdProc).Single();
                        var vName_Proc = vNameOper.propNameProc;
                        var vRoleProc = vNameOper.propRoleProc;
                        var vIdProcRole = vNameOper.propIdProc;
                        var nIdProcRole = Convert.ToString(vIdProcRole);

                        XElement fProc = new XElement("proc",
                            new XAttribute("Name", vName_Proc),
                            new XAttribute("id", nIdProcRole),
                            new XAttribute("Role", vRoleProc)
                        );

                        fXmlLayer.Add(fProc);
                        //запись очереди процедур в массив

                        vListIdProc.Add(vIdProc);
                        // Marks the proc as visited so that the layer walk below never places it
                        // in a later layer.
                        vInd_Event = vInd_Event + "=" + vsProcId;

                    }

                }

                //проставляем слои поступления слои выхода из процесса
                foreach (var el_SE in StartEvent)
                {
                    // Adds an "in" element for every start event of a layer-1 proc, not only for
                    // pName_Event, so a proc with several triggering events shows all of them; idp
                    // ties the event to its proc id.
                    Int64 IdStartProcForEvent = el_SE.propIdProc;
                    string vsIdStartProcForEvent = Convert.ToString(IdStartProcForEvent);
                    string vEvent = el_SE.propEVENT;
                    int kod = el_SE.propKOD_TYPE_BO;
                    string voKOD = Convert.ToString(kod);
                    var vListProc = vListIdProc.Where(procElem => procElem == IdStartProcForEvent);
                    var vCountProc = vListProc.Count();
                    if (vCountProc > 0)
                    {
                        // One GetIdentifier call is made per event element, so no two event
                        // elements share an id.
                        var vIdEvent = Cl_CommonFunc.GetIdentifier(pConnectionString);
                        string vsIdEvent = Convert.ToString(vIdEvent);
                        XElement fEvent = new XElement("event",
                                new XAttribute("Name", vEvent),
                                new XAttribute("idp", vsIdStartProcForEvent),
                                new XAttribute("id", vsIdEvent),
                                new XAttribute("type", "in"),
                                new XAttribute("kind", voKOD)
                        );
                        fXmlLayer.Add(fEvent);
                    }
                }

                //------------------------------------- СОЗДАЕМ СЛОЙ ВЫХОДА ИЗ ПРОЦЕССА
                foreach (var el_FE in FinEvent)
                {
                    // Finish events of layer-1 procs become "out" elements; these are exactly what
                    // the walk below follows to find the next layer.
                    Int64 IdFinProcForEvent = el_FE.propIdProc;
                    string vsIdFinProcForEvent = Convert.ToString(IdFinProcForEvent);
                    string vEvent = el_FE.propEVENT;
                    int kod_f = el_FE.propKOD_TYPE_BO;
                    string voKOD_f = Convert.ToString(kod_f);

                    var vListProc = vListIdProc.Where(procElem => procElem == IdFinProcForEvent);
                    var vCountProc = vListProc.Count();
                    if (vCountProc > 0)
                    {
                        var vIdEvent = Cl_CommonFunc.GetIdentifier(pConnectionString);
                        string vsIdEvent = Convert.ToString(vIdEvent);
                        XElement fEvent = new XElement("event",
                            new XAttribute("Name", vEvent),
                            new XAttribute("idp", vsIdFinProcForEvent),
                            new XAttribute("id", vsIdEvent),
                            new XAttribute("type", "out"),
                            new XAttribute("kind", voKOD_f)
                        );

                        fXmlLayer.Add(fEvent);

                    }

                }

                // Layer 1 must be attached before the walk, because the walk looks layers up in
                // vXml by their id attribute.
                vXml.Add(fXmlLayer);

                //то есть мы построили начальный уровень - слой поступления и выхода из процесса

                //цикл по переходам: к какому новому элементу пошли из следующего слоя
                vold = 0;
                // Set to 1 only so the loop is entered once; each pass resets it to 0 and sets it
                // again only on new procs.
                iLink = 1;
                while (iLink == 1)
                {
                    vold++;
                    nLayer1 = Convert.ToString(vold);
                    // The layer numbered vold always exists here: layer vold+1 is added only when
                    // the pass set iLink, and that is the only way the loop continues. The layer
                    // counter only increases, so Single finds exactly one layer.
                    prLayer = vXml.Descendants("layer").Where(elProcLayer => (string)elProcLayer.Attribute("id") == nLayer1).Single();

                    vnew = vold + 1;
                    sNumLayer = Convert.ToString(vnew);
                    prStepLayer = new XElement("layer",
                        new XAttribute("id", sNumLayer)
                         );

                    iLink = 0;

                    // Only "out" events of the previous layer drive the walk; its "in" events are
                    // ignored here.
                    var vOutEvents = prLayer.Descendants("event").Where(el => (string)el.Attribute("type") == "out");
                    foreach (var el_OE in vOutEvents)
                    {
                        string VixEventName = el_OE.Attribute("Name").Value;
                        vListNew = new List<Int64>();

                        // A proc is reached when one of its start events has the same name as this
                        // out event. Example: if layer 1 has out event "A", procs 7 and 9 both
                        // start on "A", and 9 is already in vInd_Event, then only 7 goes into
                        // layer 2.
                        var vProcEventL = StartEvent.Where(item_sL => item_sL.propEVENT == VixEventName);
                        foreach (var el_PEL in vProcEventL)
                        {
                            Int64 vIdProcL = el_PEL.propIdProc;
                            string vsProcIdL = Convert.ToString(vIdProcL);
                            string vsFindProc = "=" + vsProcIdL + "=";
                            // Appending "=" lets the last id in the string match too; -1 means the
                            // proc was never placed in any layer.
                            lnIndexOf = (vInd_Event + "=").IndexOf(vsFindProc);
                            if (lnIndexOf == -1)
                            {
                                var vNameOperL = vListNameRoleProc.Where(el_PL => el_PL.propIdProc == vIdProcL).Single();
                                var vName_ProcL = vNameOperL.propNameProc;
                                var vRoleProcL = vNameOperL.propRoleProc;
                                var vIdProcRoleL = vNameOperL.propIdProc;
                                var nIdProcRoleL = Convert.ToString(vIdProcRoleL);

                                XElement fProcL = new XElement("proc",
                                    new XAttribute("Name", vName_ProcL),
                                    new XAttribute("id", nIdProcRoleL),
                                    new XAttribute("Role", vRoleProcL)
                                );

                                prStepLayer.Add(fProcL);
                                // The proc is recorded in vListNew and in vInd_Event at once, so a
                                // later out event of the same layer that leads to the same proc
                                // finds it visited and does not add it twice.
                                vListNew.Add(vIdProcL);
                                vInd_Event = vInd_Event + "=" + vsProcIdL;
                                iLink = 1;
                            }
                        }

                        // Events are added only for procs that are new in this layer; their out
                        // events are what the next pass follows.
                        foreach (Int64 vIdNew in vListNew)
                        {
                            foreach (var el_SEL in StartEvent)
                            {
                                Int64 IdStartProcL = el_SEL.propIdProc;
                                string vsIdStartProcL = Convert.ToString(IdStartProcL);
                                string vEventL = el_SEL.propEVENT;
                                int kodL = el_SEL.propKOD_TYPE_BO;
                                string voKODL = Convert.ToString(kodL);
                                if (IdStartProcL == vIdNew)
                                {
                                    var vIdEvent = Cl_CommonFunc.GetIdentifier(pConnectionString);
                                    string vsIdEvent = Convert.ToString(vIdEvent);
                                    XElement fEvent = new XElement("event",
                                        new XAttribute("Name", vEventL),
                                        new XAttribute("idp", vsIdStartProcL),
                                        new XAttribute("id", vsIdEvent),
                                        new XAttribute("type", "in"),
                                        new XAttribute("kind", voKODL)
                                    );
                                    prStepLayer.Add(fEvent);
                                }
                            }

                            foreach (var el_FEL in FinEvent)
                            {
                                Int64 IdFinProcL = el_FEL.propIdProc;
                                string vsIdFinProcL = Convert.ToString(IdFinProcL);
                                string vEventL = el_FEL.propEVENT;
                                int kod_fL = el_FEL.propKOD_TYPE_BO;
                                string voKOD_fL = Convert.ToString(kod_fL);
                                if (IdFinProcL == vIdNew)
                                {
                                    var vIdEvent = Cl_CommonFunc.GetIdentifier(pConnectionString);
                                    string vsIdEvent = Convert.ToString(vIdEvent);
                                    XElement fEvent = new XElement("event",
                                        new XAttribute("Name", vEventL),
                                        new XAttribute("idp", vsIdFinProcL),
                                        new XAttribute("id", vsIdEvent),
                                        new XAttribute("type", "out"),
                                        new XAttribute("kind", voKOD_fL)
                                    );
                                    prStepLayer.Add(fEvent);
                                }
                            }
                        }

                        // vListNew is rebuilt for each out event, so events are never added twice
                        // for the same proc.
                        vListNew = null;
                    }

                    // A step layer with no new proc is dropped, and since iLink is then 0 the loop
                    // ends. Each proc can enter the plan only once, so the walk ends after at most
                    // as many passes as there are distinct procs, plus one.
                    if (iLink == 1)
                    {
                        vXml.Add(prStepLayer);
                    }
                }

                // The whole plan, with all its layers, is serialized for storage.
                string vPlanProcess = vXml.ToString();

                // The full plan is always saved under the fixed user id 1.
                Int64 idUser = 1L;
                //Здесь сохраняется план процесса с порядком планирования.
                ClWriteRootClass.WritePlanProcess(pConnectionString, idUser, vPlanProcess);
                // The plan is written first and the three Paint methods follow in this order; they
                // receive only the connection string, not the plan text.
                ReadBD.PaintMatchEventPlanProcess(pConnectionString);
                ReadBD.PaintMatchEventTimePlanProcess(pConnectionString);
                ReadBD.PaintPairTimePlanProcess(pConnectionString);
                Int64 resCode = 0;
                // Success always returns 0; failures reach the caller only as exceptions.
                return (resCode);

            }
            catch (SqlException e)
            {
                // Only SqlException is caught and wrapped, giving a message such as
                // "BUILD_PROCESS_BY_EVENT: 1 error.>>" followed by the SQL message text; other
                // exceptions pass through unchanged.
                System.String sCode = System.Convert.ToString(t1);
                throw new System.ApplicationException("BUILD_PROCESS_BY_EVENT: " + sCode + " error."+">>" + e.Message);
            }
        }


        //id# 2021-01-21
        public static long BUILD_PARTLY_PROCESS_BY_EVENT(String pConnectionString, Int64 pID_BP, Int64 pID_BOperation, String pName_Event, Int64 lnID_USER)
        {
            // Runs the same layer walk as BUILD_PROCESS_BY_EVENT, limited to one user. The three
            // lists come from the PARTLY reads for lnID_USER, the root is a fresh "vroot" element
            // instead of the stored plan, and the plan is saved and painted for that user.
            int t1;
            int iLink;
            String sNumLayer;
            XElement prLayer;
            XElement prStepLayer;
            XElement vXml;
            List<Int64> vListIdProc;
            List<Int64> vListNew;

            List<CL_NAME_ROLE_ID> vListNameRoleProc;
            List<CL_PROC_EVENT> FinEvent;
            List<CL_PROC_EVENT> StartEvent;

            t1 = 0;
            int vold;
            int vnew;
            int lnIndexOf;
            iLink = 0;

            string nLayer1 = "";
            vold = 0;

            string vPlanProcess;

            vXml = null;
            vListIdProc = null;
            vListNew = null;

            try
            {
                t1 = 1;

                // The per-user lists are read once, and all layers for lnID_USER are built from
                // them without further reads.
                vListNameRoleProc = ReadBD.GET_LIST_BP_PARTLY(pConnectionString, lnID_USER);
                StartEvent = ReadBD.GET_PARTLY_LIST_PROC_START_EVENT(pConnectionString, lnID_USER);
                FinEvent = ReadBD.GET_PARTLY_LIST_PROC_FIN_EVENT(pConnectionString, lnID_USER);

                //Пустой XML создаём
                vXml = new XElement("vroot");

                // The same visited-string scheme: ids are appended as "=id", and a proc is found
                // by searching for "=id=" after a closing "=" is appended.
                string vInd_Event = "";
                int vIndex = 0;

                //строим первый слой согласно поступления и процесса;
                vIndex++;
                nLayer1 = Convert.ToString(vIndex);

                XElement fXmlLayer = new XElement("layer",
                    new XAttribute("id", nLayer1)
                     );

                vListIdProc = new List<Int64>();

                {
                    //строим первый слой согласно поступления;

                    var vProcEvent = from item_s in StartEvent
                                     where
                                     (item_s.propEVENT == pName_Event)
                                     select item_s;


                    // Seeds layer 1 with every proc whose start event is pName_Event; if none
                    // match, the result is a "vroot" with one empty layer.
                    foreach (var el_PE in vProcEvent)
                    {
                        var vIdProc = el_PE.propIdProc;
                        string vsProcId = Convert.ToString(vIdProc);

                        // Throws when the user's process list holds no row, or several rows, for
                        // this proc id, and the exception is not caught here.
                        var vNameOper = vListNameRoleProc.Where(el_P => el_P.propIdProc == vIdProc).Single();
                        var vName_Proc = vNameOper.propNameProc;
                        var vRoleProc = vNameOper.propRoleProc;
                        var vIdProcRole = vNameOper.propIdProc;
                        var nIdProcRole = Convert.ToString(vIdProcRole);

                        XElement fProc = new XElement("proc",
                            new XAttribute("Name", vName_Proc),
                            new XAttribute("id", nIdProcRole),
                            new XAttribute("Role", vRoleProc)
                        );

                        fXmlLayer.Add(fProc);
                        //запись очереди процедур в массив
                        vListIdProc.Add(vIdProc);
                        // Marks the proc as visited so it cannot reappear in any later layer.
                        vInd_Event = vInd_Event + "=" + vsProcId;

                    }
                }

                //проставляем слои поступления слои выхода из процесса
                foreach (var el_SE in StartEvent)
                {
                    // Gives each layer-1 proc an "in" element for every one of its start events,
                    // named by event and linked through idp.
                    Int64 IdStartProcForEvent = el_SE.propIdProc;
                    string vsIdStartProcForEvent = Convert.ToString(IdStartProcForEvent);

                    string vEvent = el_SE.propEVENT;
                    int kod = el_SE.propKOD_TYPE_BO;

                    string voKOD = Convert.ToString(kod);

                    var vListProc = vListIdProc.Where(procElem => procElem == IdStartProcForEvent);
                    var vCountProc = vListProc.Count();
                    if (vCountProc > 0)
                    {
                        // Each event element asks GetIdentifier for its own id.
                        var vIdEvent = Cl_CommonFunc.GetIdentifier(pConnectionString);
                        string vsIdEvent = Convert.ToString(vIdEvent);
                        XElement fEvent = new XElement("event",
                                new XAttribute("Name", vEvent),
                                new XAttribute("idp", vsIdStartProcForEvent),
                                new XAttribute("id", vsIdEvent),
                                new XAttribute("type", "in"),
                                new XAttribute("kind", voKOD)
                        );
                        fXmlLayer.Add(fEvent);
                    }
                }

                //------------------------------------- СОЗДАЕМ СЛОЙ ВЫХОДА ИЗ ПРОЦЕССА
                foreach (var el_FE in FinEvent)
                {
                    // Finish events of layer-1 procs become "out" elements, which seed the walk.
                    Int64 IdFinProcForEvent = el_FE.propIdProc;
                    string vsIdFinProcForEvent = Convert.ToString(IdFinProcForEvent);
                    string vEvent = el_FE.propEVENT;

                    int kod_f = el_FE.propKOD_TYPE_BO;
                    string voKOD_f = Convert.ToString(kod_f);


                    var vListProc = vListIdProc.Where(procElem => procElem == IdFinProcForEvent);
                    var vCountProc = vListProc.Count();
                    if (vCountProc > 0)
                    {

                        var vIdEvent = Cl_CommonFunc.GetIdentifier(pConnectionString);
                        string vsIdEvent = Convert.ToString(vIdEvent);
                        XElement fEvent = new XElement("event",
                            new XAttribute("Name", vEvent),
                            new XAttribute("idp", vsIdFinProcForEvent),
                            new XAttribute("id", vsIdEvent),
                            new XAttribute("type", "out"),
                            new XAttribute("kind", voKOD_f)

                        );

                        fXmlLayer.Add(fEvent);

                    }

                }

                // Attached first, since the walk finds layer 1 by its id in vXml.
                vXml.Add(fXmlLayer);

                //то есть мы построили начальный уровень - слой поступления и выхода из процесса

                //цикл по переходам: к какому новому элементу пошли из следующего слоя
                vold = 0;
                iLink = 1;
                while (iLink == 1)
                {
                    vold++;
                    nLayer1 = Convert.ToString(vold);
                    // Layer vold is present because the loop continues only after layer vold+1 was
                    // appended.
                    prLayer = vXml.Descendants("layer").Where(elProcLayer => (string)elProcLayer.Attribute("id") == nLayer1).Single();

                    vnew = vold + 1;
                    sNumLayer = Convert.ToString(vnew);
                    prStepLayer = new XElement("layer",
                        new XAttribute("id", sNumLayer)
                         );

                    // Stays 0 unless an unvisited proc is found during this pass.
                    iLink = 0;

                    var vOutEvents = prLayer.Descendants("event").Where(el => (string)el.Attribute("type") == "out");
                    foreach (var el_OE in vOutEvents)
                    {
                        string VixEventName = el_OE.Attribute("Name").Value;
                        vListNew = new List<Int64>();

                        // Procs whose start event shares the out event's name are candidates for
                        // the next layer.
                        var vProcEventL = StartEvent.Where(item_sL => item_sL.propEVENT == VixEventName);
                        foreach (var el_PEL in vProcEventL)
                        {
                            Int64 vIdProcL = el_PEL.propIdProc;
                            string vsProcIdL = Convert.ToString(vIdProcL);
                            string vsFindProc = "=" + vsProcIdL + "=";
                            // -1 means the proc appears in no earlier layer and none of this
                            // layer's earlier candidates.
                            lnIndexOf = (vInd_Event + "=").IndexOf(vsFindProc);
                            if (lnIndexOf == -1)
                            {
                                var vNameOperL = vListNameRoleProc.Where(el_PL => el_PL.propIdProc == vIdProcL).Single();
                                var vName_ProcL = vNameOperL.propNameProc;
                                var vRoleProcL = vNameOperL.propRoleProc;
                                var vIdProcRoleL = vNameOperL.propIdProc;
                                var nIdProcRoleL = Convert.ToString(vIdProcRoleL);

                                XElement fProcL = new XElement("proc",
                                    new XAttribute("Name", vName_ProcL),
                                    new XAttribute("id", nIdProcRoleL),
                                    new XAttribute("Role", vRoleProcL)
                                );

                                prStepLayer.Add(fProcL);
                                vListNew.Add(vIdProcL);
                                // Recorded at once, so the same proc reached again through another
                                // out event is skipped.
                                vInd_Event = vInd_Event + "=" + vsProcIdL;
                                iLink = 1;
                            }
                        }

                        // Adds the in and out events only of procs new to this layer; their out
                        // events feed the next pass.
                        foreach (Int64 vIdNew in vListNew)
                        {
                            foreach (var el_SEL in StartEvent)
                            {
                                Int64 IdStartProcL = el_SEL.propIdProc;
                                string vsIdStartProcL = Convert.ToString(IdStartProcL);
                                string vEventL = el_SEL.propEVENT;
                                int kodL = el_SEL.propKOD_TYPE_BO;
                                string voKODL = Convert.ToString(kodL);
                                if (IdStartProcL == vIdNew)
                                {
                                    var vIdEvent = Cl_CommonFunc.GetIdentifier(pConnectionString);
                                    string vsIdEvent = Convert.ToString(vIdEvent);
                                    XElement fEvent = new XElement("event",
                                        new XAttribute("Name", vEventL),
                                        new XAttribute("idp", vsIdStartProcL),
                                        new XAttribute("id", vsIdEvent),
                                        new XAttribute("type", "in"),
                                        new XAttribute("kind", voKODL)
                                    );
                                    prStepLayer.Add(fEvent);
                                }
                            }

                            foreach (var el_FEL in FinEvent)
                            {
                                Int64 IdFinProcL = el_FEL.propIdProc;
                                string vsIdFinProcL = Convert.ToString(IdFinProcL);
                                string vEventL = el_FEL.propEVENT;
                                int kod_fL = el_FEL.propKOD_TYPE_BO;
                                string voKOD_fL = Convert.ToString(kod_fL);
                                if (IdFinProcL == vIdNew)
                                {
                                    var vIdEvent = Cl_CommonFunc.GetIdentifier(pConnectionString);
                                    string vsIdEvent = Convert.ToString(vIdEvent);
                                    XElement fEvent = new XElement("event",
                                        new XAttribute("Name", vEventL),
                                        new XAttribute("idp", vsIdFinProcL),
                                        new XAttribute("id", vsIdEvent),
                                        new XAttribute("type", "out"),
                                        new XAttribute("kind", voKOD_fL)
                                    );
                                    prStepLayer.Add(fEvent);
                                }
                            }
                        }

                        // Cleared so the next out event starts with an empty list of new procs.
                        vListNew = null;
                    }

                    // An empty step layer ends the walk and is not attached.
                    if (iLink == 1)
                    {
                        vXml.Add(prStepLayer);
                    }
                }

                // The finished per-user plan is serialized for storage.
                vPlanProcess = vXml.ToString();
                // The plan is saved for lnID_USER before painting, and the three Paint methods
                // then run for the same user in this order.
                ClWriteRootClass.WritePlanPartlyProcess(pConnectionString, lnID_USER, vPlanProcess);
                ReadBD.PaintMatchEventPlanPartlyProcess(pConnectionString, lnID_USER);
                ReadBD.PaintMatchEventTimePlanPartlyProcess(pConnectionString, lnID_USER);
                ReadBD.PaintPairTimePlanPartlyProcess(pConnectionString, lnID_USER);

                Int64 resCode = 0;
                // Returns 0 on success; errors surface only as exceptions.
                return (resCode);

            }
            catch (SqlException e)
            {
                // Wraps only SqlException; the message holds t1 and the SQL message, and its
                // prefix is the same text as in the full variant.
                System.String sErrorMessage = System.Convert.ToString(t1);
                throw new System.ApplicationException("BUILD_PROCESS_BY_EVENT: " + sErrorMessage + " error.>>" + e.Message);
            }
        } // BUILD_PARTLY_PROCESS_BY_EVENT


    }
}//простр имен
