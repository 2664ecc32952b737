using System;
using System.Collections.Generic;

namespace Autodesk.Bim360.Glue.Entities
{
    /// <summary>
    /// Answer of points/v1/upload.
    /// </summary>
    [Serializable]
    public class points_upload_response_v1
    {
        public string model_id { get; set; }
        public long point_count { get; set; }
        public string md5_checksum { get; set; }
    }

    /// <summary>
    /// Answer of points/v1/filter_create: a saved point filter.
    /// </summary>
    [Serializable]
    public class points_filter_create_response_v1
    {
        public string filter_id { get; set; }
        public string filter_name { get; set; }
        public string description { get; set; }
        public string filter { get; set; }
    }

    /// <summary>
    /// Answer of points/v1/filter_update.
    /// </summary>
    [Serializable]
    public class points_filter_update_response_v1 : points_filter_create_response_v1
    {
    }

    /// <summary>
    /// Answer of points/v1/filter_delete.
    /// </summary>
    [Serializable]
    public class points_filter_delete_response_v1 : points_filter_create_response_v1
    {
    }

    /// <summary>
    /// Answer of points/v1/filter_list.
    /// </summary>
    [Serializable]
    public class points_filter_list_response_v1
    {
        public List<points_filter_create_response_v1> filter_list { get; set; }
    }

    /// <summary>
    /// The range of one filtering field of a point cloud.
    /// </summary>
    [Serializable]
    public class points_field
    {
        public string name { get; set; }
        public double min { get; set; }
        public double max { get; set; }
    }

    /// <summary>
    /// Answer of points/v1/filter_values.
    /// </summary>
    [Serializable]
    public class points_filter_values_response_v1
    {
        public List<points_field> field_list { get; set; }
        public long total { get; set; }
    }

    /// <summary>
    /// A point of a point cloud.
    /// </summary>
    [Serializable]
    public class points_point
    {
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }
        public double intensity { get; set; }
    }

    /// <summary>
    /// Answer of points/v1/points.
    /// </summary>
    [Serializable]
    public class points_points_response_v1
    {
        public string model_id { get; set; }
        public List<points_point> point_list { get; set; }
    }
}
