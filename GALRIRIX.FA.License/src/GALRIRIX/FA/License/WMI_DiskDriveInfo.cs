/*
 * Lists the model and device ID of each fixed disk from Win32_DiskDrive, keeping the two lists
 * paired by index and sorted by device ID. Drives are queried only when MachineInfoLevel is 3; at
 * any other level both lists stay empty and DiskDriveCount is 0. The second constructor fills the
 * lists from supplied values instead, with no query and no sorting.
 */
using System;
using System.Management;
using System.Collections;
using System.Collections.Generic;

namespace GALRIRIX.FA.License
{
	class WMI_DiskDriveInfo
	{
        ArrayList _Models = new ArrayList();
        ArrayList _DeviceIDs = new ArrayList();

		/// <summary>
		/// Copies the paired entries into a list, sorts it by ID and writes the entries back, so
		/// the order no longer depends on the order in which WMI enumerates drives. For example,
		/// IDs "DRIVE1", "DRIVE0" with models "B", "A" become "DRIVE0", "DRIVE1" with "A", "B".
		/// string.Compare is culture-sensitive.
		/// </summary>
		void SortByDeviceId()
		{
			List<id_model> list = new List<id_model>();

			for(int i = 0;  i < _Models.Count && i < _DeviceIDs.Count; i++)
			{
				list.Add(new id_model() {id = _DeviceIDs[i].ToString(), model = _Models[i].ToString()});
			}

			list.Sort((im1, im2) =>
				{
					return string.Compare(im1.id, im2.id);
				});

			// Only the first min(model count, ID count) positions are rewritten; any extra entries
			// in the longer list keep their place.
			for(int i = 0;  i < _Models.Count && i < _DeviceIDs.Count; i++)
			{
				_DeviceIDs[i] = list[i].id;
				_Models[i]    = list[i].model;
			}
		}

		class id_model
		{
			internal string id;
			internal string model;
		}
	
        public WMI_DiskDriveInfo(int MachineInfoLevel)
        {
            if (MachineInfoLevel == 3)
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
                foreach (ManagementObject managementObject in searcher.Get())
                {
                    object mediaType = managementObject["MediaType"];
                    if (mediaType != null && mediaType.ToString().IndexOf("Fixed") >= 0)
                    {
                        if (MachineInfoLevel >= 1)
                        {
                            object model = managementObject["Model"];
                            if (model != null)
                            {
                                // A model containing "USB" or "Removable" is stored as an empty
                                // string, not skipped, so its index still lines up with its device
                                // ID.
                                if (model.ToString().IndexOf("USB") == -1 && 
                                    model.ToString().IndexOf("Removable") == -1)
                                    _Models.Add(model.ToString());
                                else
                                    _Models.Add(string.Empty);
                            }
                        }
                        else
                        {
                            if (managementObject["Model"] != null)
                                _Models.Add(managementObject["Model"].ToString());
                            else 
                                _Models.Add(string.Empty);
                        }

                        #region deviceid
                        if (managementObject["DeviceID"] != null)
                            _DeviceIDs.Add(managementObject["DeviceID"].ToString());
                        else 
                            _Models.Add(string.Empty);
                        #endregion
                    }
                }

				SortByDeviceId();
            }
        }

        public WMI_DiskDriveInfo(ArrayList AModels, ArrayList ADeviceIDs)
        {
            _Models.AddRange(AModels);
            _DeviceIDs.AddRange(ADeviceIDs);
        }

        /// <summary>
        /// The count comes from the model list; DeviceID(i) indexes the other list, and an
        /// ArrayList throws ArgumentOutOfRangeException for an index past its end.
        /// </summary>
        public int DiskDriveCount
        {
            get { return _Models.Count; }
        }

        public string Model(int i)
        {
            return _Models[i].ToString();
        }

        public string DeviceID(int i)
        {
            return _DeviceIDs[i].ToString();
        }
    }
}
