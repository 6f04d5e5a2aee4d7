/*
 * Turns a list of queued events into an XML string. Each entry's process id, event name, event id,
 * token, event time and process priority are copied into a serializable record, and the new list
 * is serialized.
 */
using System;
using System.Data.SqlClient;

using System.Xml.Serialization;

using System.IO;
using System.Collections.Generic;

namespace GaldaZa
{
	public class Cl_SerializeQueue
	{

		public static string SerializeQueue_to_String(List<Event_from_queue> queue_center)
		{
			int rowIndex = 0;
			string str_ret_string = "";

			string strError = "";
			try
			{
				rowIndex = 1;

				List<Event_from_queue_serialized> queue_serialized = new List<Event_from_queue_serialized>();
				foreach (Event_from_queue rec in queue_center)
				{
					Event_from_queue_serialized a_new_rec = new Event_from_queue_serialized();
					a_new_rec.Id_Proc = rec.Id_Proc;
					a_new_rec.NameEvent = rec.NameEvent;
					a_new_rec.Id_Event = rec.Id_Event;

					a_new_rec.token = rec.token; 
					a_new_rec.time_event = rec.time_event;
					a_new_rec.priority_proc = rec.priority_proc;
					queue_serialized.Add(a_new_rec);
				}
				// An empty queue still gives an XML document with an empty root element. Any
				// failure, including a null queue hitting the foreach, is rethrown as
				// ApplicationException with rowIndex 1.
				XmlSerializer myWriter = new XmlSerializer(typeof(List<Event_from_queue_serialized>));
				StringWriter writer = new StringWriter();
				myWriter.Serialize(writer, queue_serialized);
				string result = writer.ToString();
				str_ret_string = result;
				return str_ret_string;

			}
			catch (Exception e)
			{
				strError = Convert.ToString(rowIndex);
				throw new System.ApplicationException("SerializeQueue_to_String: " + strError + " error.>>" + e.Message);
			}
		}
	}
}
