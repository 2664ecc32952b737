using System;
using System.Collections.Generic;

namespace Autodesk.Bim360.Glue.Entities
{
    /// <summary>
    /// The camera of a Navisworks view.
    /// </summary>
    [Serializable]
    public class model_view_info_navisworks
    {
        public List<double> position { get; set; }
        public List<double> target { get; set; }
        public List<double> up_vector { get; set; }
        public double field_of_view { get; set; }
    }

    /// <summary>
    /// The objects hidden in a view.
    /// </summary>
    [Serializable]
    public class model_hidden_set
    {
        public List<string> object_path_list { get; set; }
    }

    /// <summary>
    /// The objects shown transparent in a view.
    /// </summary>
    [Serializable]
    public class model_transparent_set
    {
        public List<string> object_path_list { get; set; }
        public double transparency { get; set; }
    }

    /// <summary>
    /// The objects shown in a colour in a view.
    /// </summary>
    [Serializable]
    public class model_color_object_set
    {
        public List<string> object_path_list { get; set; }
        public string color { get; set; }
    }

    /// <summary>
    /// The objects selected in a view.
    /// </summary>
    [Serializable]
    public class model_selection_set
    {
        public List<string> object_path_list { get; set; }
    }

    /// <summary>
    /// The clip planes of a view, each as a, b, c, d of a x + b y + c z + d = 0.
    /// </summary>
    [Serializable]
    public class model_clip_plane_set
    {
        public List<List<double>> plane_list { get; set; }
    }

    /// <summary>
    /// Answer of model/v1/view_create.
    /// </summary>
    [Serializable]
    public class model_view_create_response_v1
    {
        public string view_id { get; set; }
        public string view_name { get; set; }
        public string model_id { get; set; }
    }

    /// <summary>
    /// Answer of model/v1/view_update.
    /// </summary>
    [Serializable]
    public class model_view_update_response_v1
    {
        public string view_id { get; set; }
        public string view_name { get; set; }
        public string parent_id { get; set; }
    }

    /// <summary>
    /// A view or view folder of a model (model/v2/view_info, and a node of model/v2/view_tree).
    /// </summary>
    [Serializable]
    public class model_view_node_navisworks : model_view_update_response_v1
    {
        public bool is_folder { get; set; }
        public model_view_info_navisworks view_object { get; set; }
        public model_hidden_set hidden_set { get; set; }
        public model_transparent_set transparent_set { get; set; }
        public model_color_object_set color_object_set { get; set; }
        public model_selection_set selection_set { get; set; }
        public model_clip_plane_set clip_plane_set { get; set; }
        public List<model_view_node_navisworks> children { get; set; }
    }

    /// <summary>
    /// Answer of model/v2/view_tree.
    /// </summary>
    [Serializable]
    public class model_view_tree_response_v2
    {
        public string model_id { get; set; }
        public List<model_view_node_navisworks> view_tree { get; set; }
    }
}
