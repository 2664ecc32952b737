using System;
using System.Collections.Generic;

namespace Autodesk.Glue
{
    [Serializable]
    public class model_path_change_lookup_request
    {
        /// <summary>
        /// Name-based serializers use these property names as they stand, so renaming one changes
        /// the field it maps to.
        /// </summary>
        public string modelId { get; set; }
        public string versionId { get; set; }
        public string previousVersionId { get; set; }
        /// <summary>
        /// Null unless set, since the property has no initializer.
        /// </summary>
        public string[] paths { get; set; }
    }

    [Serializable]
    public class model_path_change_lookup_response
    {
        /// <summary>
        /// These ids are the same ones the request carries as strings, but typed as Guid here, so
        /// matching a response to its request needs parsing or formatting rather than plain string
        /// equality.
        /// </summary>
        public Guid modelId { get; set; }
        public Guid versionId { get; set; }
        public Guid previousVersionId { get; set; }
        /// <summary>
        /// No initializer, so this stays null until set; a Dictionary also keeps each key once, so
        /// repeated path strings cannot appear as separate entries.
        /// </summary>
        public Dictionary<string, string> paths { get; set; }
    }

    /// <summary>
    /// This class contains the path2 relationship fields
    /// </summary>
    [Serializable]
    public class model_path_object
    {
        /// <summary>
        /// Get or set the path_id.
        /// </summary>
        /// 
        /// <value> The path_id.</value>
        public string path_id { get; set; }

        /// <summary>
        /// Get or set the parent of dbid.
        /// </summary>
        /// 
        /// <value> The parent dbid.</value>
        public string parent { get; set; }

        /// <summary>
        /// Get or set the list of child dbids.
        /// </summary>
        /// 
        /// <value> The children dbids.</value>
        public List<string> children { get; set; }
    }

    /// <summary>
    /// This class contains the properties of a single property element.
    /// </summary>
    [Serializable]
    public class model_equipment_set_property
    {
        /// <summary>
        /// Get or set the type.
        /// </summary>
        /// 
        /// <value> The type.</value>
        public string type { get; set; }

        /// <summary>
        /// Get or set the value.
        /// </summary>
        /// 
        /// <value> The value.</value>
        public string value { get; set; }

        public string display_name { get; set; }

        public string name { get; set; }
    }

    /// <summary>
    /// This class contains the properties of each model pathID and named list elements.
    /// </summary>
    [Serializable]
    public class model_equipment_set_properties_list
    {
        /// <summary>
        /// Get or set the name of the named property list record.
        /// </summary>
        /// 
        /// <value> The name.</value>
        public string name { get; set; }

        public string display_name { get; set; }

        /// <summary>
        /// Null unless set, since the property has no initializer; readers should check before
        /// iterating.
        /// </summary>
        public List<model_equipment_set_property> properties { get; set; }
    }

    /// <summary>
    /// This class contains a collection of path ids and model element properties for the asset set response
    /// </summary>
    [Serializable]
    public class model_equipment_set_properties
    {
        /// <summary>
        /// Get or set the model path 
        /// </summary>
        /// 
        /// <value> The model path.</value>
        public List<model_path_object> model_path_object_list { get; set; }

        /// <summary>
        /// Get or set the model element properties.
        /// </summary>
        /// 
        /// <value>The model element properties.</value>
        public List<model_equipment_set_properties_list> properties_list { get; set; }
    }

    /// <summary>
    /// This class contains the Get Equipment Set Properties API response
    /// </summary>
    [Serializable]
    public class model_equipment_set_properties_response
    {
        /// <summary>
        /// Get or set the id of model_set.
        /// </summary>
        /// 
        /// <value> The id of model_set.</value>
        public string set_id { get; set; }

        /// <summary>
        /// Get or set the current chunk index.
        /// </summary>
        /// 
        /// <value> The id of  this chunk if the result is too large.</value>
        public int chunk { get; set; }

        /// <summary>
        /// Get or set the max_chunk size.
        /// </summary>
        /// 
        /// <value>The max chunk size.</value>
        public int chunk_size { get; set; }

        /// <summary>
        /// Get or set the total_result_size.
        /// </summary>
        /// 
        /// <value>The total result size of the aggregate query.</value>
        public int total_result_size { get; set; }

        /// <summary>
        /// Get or set the more_chunk flag.
        /// </summary>
        /// 
        /// <value>The more_chunks flag indicates if more chunks are available after the current one.</value>
        public int more_chunks { get; set; }

        /// <summary>
        /// Get or set the set_properties list.
        /// </summary>
        /// 
        /// <value>The properties for the set elements.</value>
        public List<model_equipment_set_properties> set_properties { get; set; }
    }
}
