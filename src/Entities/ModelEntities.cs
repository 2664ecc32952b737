using System;
using System.Collections.Generic;

namespace Autodesk.Bim360.Glue.Entities
{
    /// <summary>
    /// Answer of model/v1/upload: the uploaded model version.
    /// </summary>
    [Serializable]
    public class model_upload_response_v1
    {
        public string model_id { get; set; }
        public string version_id { get; set; }
        public string model_name { get; set; }
        public string project_id { get; set; }
        public string folder_id { get; set; }
        public long file_size { get; set; }
        public string md5_checksum { get; set; }
    }

    /// <summary>
    /// A version of a model.
    /// </summary>
    [Serializable]
    public class model_version
    {
        public string version_id { get; set; }
        public long file_size { get; set; }
        public string md5_checksum { get; set; }
    }

    /// <summary>
    /// Answer of model/v2/info: a model, its latest (or asked) version and all its versions.
    /// </summary>
    [Serializable]
    public class model_info_response_v2 : model_upload_response_v1
    {
        public bool is_published { get; set; }
        public List<model_version> version_list { get; set; }
    }

    /// <summary>
    /// Answer of model/v1/list.
    /// </summary>
    [Serializable]
    public class model_list_response_v1 : paged_response_v1
    {
        public List<model_info_response_v2> model_list { get; set; }
    }

    /// <summary>
    /// Answer of model/v1/move.
    /// </summary>
    [Serializable]
    public class model_move_response_v1
    {
        public string model_id { get; set; }
        public string folder_id { get; set; }
    }

    /// <summary>
    /// Answer of model/v1/delete.
    /// </summary>
    [Serializable]
    public class model_delete_response_v1
    {
        public string model_id { get; set; }
        public string version_id { get; set; }
    }

    /// <summary>
    /// Answer of model/v1/parse.
    /// </summary>
    [Serializable]
    public class model_parse_response_v1 : model_delete_response_v1
    {
        public string parse_status { get; set; }
    }

    /// <summary>
    /// Answer of model/v1/publish.
    /// </summary>
    [Serializable]
    public class model_publish_response_v1 : model_delete_response_v1
    {
        public bool published { get; set; }
    }

    /// <summary>
    /// Answer of model/v1/published.
    /// </summary>
    [Serializable]
    public class model_published_response_v1
    {
        public List<model_info_response_v2> model_list { get; set; }
    }

    /// <summary>
    /// A file that a model references.
    /// </summary>
    [Serializable]
    public class model_dependency
    {
        public string dependency_id { get; set; }
        public string file_name { get; set; }
    }

    /// <summary>
    /// Answer of model/v1/dependencies.
    /// </summary>
    [Serializable]
    public class model_dependencies_response_v1
    {
        public string model_id { get; set; }
        public List<model_dependency> dependency_list { get; set; }
    }

    /// <summary>
    /// Answer of model/v1/aggregate.
    /// </summary>
    [Serializable]
    public class model_aggregate_response_v1
    {
        public string model_id { get; set; }
        public string aggregate_id { get; set; }
        public int model_count { get; set; }
    }

    /// <summary>
    /// A markup of a model.
    /// </summary>
    [Serializable]
    public class model_markup
    {
        public string markup_id { get; set; }
        public string name { get; set; }
        public string text { get; set; }
    }

    /// <summary>
    /// Answer of model/v2/markups.
    /// </summary>
    [Serializable]
    public class model_markups_response_v2
    {
        public string model_id { get; set; }
        public List<model_markup> markup_list { get; set; }
    }

    /// <summary>
    /// Answer of model/v1/clash_result_comment, and a comment of a clash test result.
    /// </summary>
    [Serializable]
    public class model_clash_result_comment_response_v1
    {
        public string clash_test_result_id { get; set; }
        public string comment_id { get; set; }
        public string comment { get; set; }
    }

    /// <summary>
    /// A result of a clash test.
    /// </summary>
    [Serializable]
    public class clash_test_result
    {
        public string clash_test_result_id { get; set; }
        public string name { get; set; }
        public string status { get; set; }
        public List<model_clash_result_comment_response_v1> comment_list { get; set; }
    }

    /// <summary>
    /// Answer of model/v1/clash_test_results.
    /// </summary>
    [Serializable]
    public class clash_test_results_response_v1
    {
        public string clash_test_version_id { get; set; }
        public List<clash_test_result> result_list { get; set; }
    }

    /// <summary>
    /// Answer of model/v1/attachment_upload, and an attachment of model/v1/attachments.
    /// </summary>
    [Serializable]
    public class model_attachment_upload_response_v1
    {
        public string attachment_id { get; set; }
        public string attachment_version_id { get; set; }
        public string file_name { get; set; }
        public string md5_checksum { get; set; }
    }

    /// <summary>
    /// Answer of model/v1/attachments.
    /// </summary>
    [Serializable]
    public class model_attachments_response_v1
    {
        public string model_id { get; set; }
        public List<model_attachment_upload_response_v1> attachment_list { get; set; }
    }

    /// <summary>
    /// Answer of model/v1/attachment_delete.
    /// </summary>
    [Serializable]
    public class model_attachment_delete_response_v1
    {
        public string attachment_id { get; set; }
    }
}
