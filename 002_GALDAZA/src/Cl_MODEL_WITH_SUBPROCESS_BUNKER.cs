/*
 * Finds a free resource slot for a role. It picks the first Center whose ID_ROLE matches, scans
 * that center's resources array, and returns the index of the first slot whose state is 0, or -1
 * when no slot is free.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GaldaZa
{
    public class Cl_MODEL_WITH_SUBPROCESS_BUNKER
    {
        public static int CheckBusyCenterRole(List<Center> list_Center, Int64 Id_Role_Center)
        {
            // Acts as a stage marker: its value (1, 2 or 3) goes into the rethrown message to show
            // which step was reached.
            int count_busyCenterRole = 0;
            int IndexFreeResource = -1;
            string out89 = "";
            try
            {
                count_busyCenterRole = 1;
                // If no Center matches, list_to_model is null and the next member access throws;
                // the catch rethrows it as an ApplicationException tagged with stage 2.
                Center list_to_model = list_Center.FirstOrDefault(find_CR => find_CR.ID_ROLE == Id_Role_Center);
                count_busyCenterRole = 2;
                var count_resource_of_role = list_to_model.count_resource;
                var NameRole = list_to_model.NAME_ROLE;
                var IdRole = list_to_model.ID_ROLE;
                count_busyCenterRole = 3;
                // Only the first count_resource slots are scanned; for example, resources {1,0,0}
                // returns 1.
                for (int i = 0; i < count_resource_of_role; i++)
                {
                    Int32 stateRes = list_to_model.resources[i];
                    if (stateRes == 0)
                    {
                        IndexFreeResource = i;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                out89 = Convert.ToString(count_busyCenterRole);
                throw new ApplicationException("CheckBusyCenterRole: " + out89 + " error." + ">>" + ex.Message);
            }
            return IndexFreeResource;
        }
    }

}
