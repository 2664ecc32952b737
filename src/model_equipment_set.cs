using System;
using System.Collections.Generic;

namespace Autodesk.Glue
{
    /// <summary>
    /// This class contains a single model set (layer) of the Get Sets API response
    /// </summary>
    [Serializable]
    public class model_equipment_set
    {
        public string set_id { get; set; }
        public string name { get; set; }
        public int object_count { get; set; }
    }

    /// <summary>
    /// This class contains the Get Sets API response
    /// </summary>
    [Serializable]
    public class model_equipment_set_response
    {
        public string model_id { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until assigned; check it before iterating.
        /// </summary>
        public List<model_equipment_set> set_list { get; set; }
    }
}
