// A stand-in for the BIM 360 Glue service: the attachment and point cloud calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace GlueStandIn
{
    public partial class GlueStandInServer
    {
        private static readonly string[] POINT_FIELDS = { "x", "y", "z", "intensity" };

        private static object AttachmentInfo(Attachment attachment)
        {
            return new { attachment_id = attachment.attachment_id, attachment_version_id = attachment.attachment_version_id, file_name = attachment.file_name, md5_checksum = attachment.md5_checksum };
        }

        private static double Field(GluePoint point, string name)
        {
            return name == "x" ? point.x : name == "y" ? point.y : name == "z" ? point.z : point.intensity;
        }

        // A point file has a point a line: "x y z [intensity]"
        private static List<GluePoint> ParsePoints(byte[] file)
        {
            List<GluePoint> points = new List<GluePoint>();
            foreach (string line in Encoding.UTF8.GetString(file).Split('\n').Select(l => l.Trim()).Where(l => l != ""))
            {
                double[] values = line.Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                if (values.Length < 3)
                    throw new GlueException(400, "Invalid point line: " + line);
                points.Add(new GluePoint { x = values[0], y = values[1], z = values[2], intensity = values.Length > 3 ? values[3] : 0 });
            }
            return points;
        }

        // A filter is a JSON object of field name to [min, max]
        private static Func<GluePoint, bool> ParseFilter(string filter)
        {
            if (filter == "")
                return point => true;

            List<Tuple<string, double, double>> ranges = new List<Tuple<string, double, double>>();
            foreach (KeyValuePair<string, JToken> field in JObject.Parse(filter))
            {
                if (!POINT_FIELDS.Contains(field.Key))
                    throw new GlueException(400, "Unknown filter field: " + field.Key);
                ranges.Add(Tuple.Create(field.Key, (double)field.Value[0], (double)field.Value[1]));
            }
            return point => ranges.All(range => Field(point, range.Item1) >= range.Item2 && Field(point, range.Item1) <= range.Item3);
        }

        private static PointFilter FindFilter(Model model, string filter_id)
        {
            return Found(model.filters.FirstOrDefault(f => f.filter_id == filter_id), "Filter " + filter_id);
        }

        private void RegisterContentCalls()
        {
            mCalls["model/v1/attachment_upload"] = r =>
            {
                Me(r);
                Model model = FindModelOnly(Required(r, "model_id"));
                if (r["attachment_version_id"] != "")
                {
                    // A new version of an attachment, superseding the given one
                    Attachment previous = Found(model.attachments.FirstOrDefault(a => a.attachment_version_id == r["attachment_version_id"]), "Attachment version");
                    previous.attachment_version_id = GlueStore.NewId();
                    previous.selected_objects = r["selected_objects"];
                    return AttachmentInfo(previous);
                }

                byte[] file = JoinChunks(r, "attachment/" + model.model_id + "/" + r.FileName);
                if (file == null)
                    return new { chunk_number = r.Int("chunk_number", 1), chunk_total = r.Int("chunk_total", 1) };
                Attachment attachment = new Attachment { file_name = r.FileName, bytes = file, md5_checksum = Md5Hex(file), selected_objects = r["selected_objects"] };
                model.attachments.Add(attachment);
                return AttachmentInfo(attachment);
            };
            mCalls["model/v1/attachments"] = r =>
            {
                Model model = FindModelOnly(Required(r, "model_id"));
                return new { model_id = model.model_id, attachment_list = model.attachments.Select(AttachmentInfo).ToList() };
            };
            mCalls["model/v1/attachment"] = r =>
            {
                Me(r);
                Attachment attachment = Found(FindModelOnly(Required(r, "model_id")).attachments.FirstOrDefault(a => a.attachment_id == Required(r, "attachment_id") &&
                    (r["attachment_version_id"] == "" || a.attachment_version_id == r["attachment_version_id"])), "Attachment");
                return new FileAnswer { Bytes = attachment.bytes, FileName = attachment.file_name };
            };
            mCalls["model/v1/attachment_delete"] = r =>
            {
                Me(r);
                Model model = FindModelOnly(Required(r, "model_id"));
                Attachment attachment = Found(model.attachments.FirstOrDefault(a => a.attachment_id == Required(r, "attachment_id")), "Attachment");
                model.attachments.Remove(attachment);
                return new { attachment_id = attachment.attachment_id };
            };

            mCalls["points/v1/upload"] = r =>
            {
                Me(r);
                Model model = FindModelOnly(Required(r, "model_id"));
                byte[] file = JoinChunks(r, "points/" + model.model_id + "/" + r.FileName);
                if (file == null)
                    return new { chunk_number = r.Int("chunk_number", 1), chunk_total = r.Int("chunk_total", 1) };
                List<GluePoint> points = ParsePoints(file);
                if (r["mode"] != "append")
                    model.points.Clear();
                model.points.AddRange(points);
                return new { model_id = model.model_id, point_count = (long)model.points.Count, md5_checksum = Md5Hex(file) };
            };
            mCalls["points/v1/filter_values"] = r =>
            {
                Model model = FindModelOnly(Required(r, "model_id"));
                if (model.points.Count == 0)
                    throw new GlueException(404, "The model has no points");
                var fields = POINT_FIELDS.Select(name => new { name = name, min = model.points.Min(p => Field(p, name)), max = model.points.Max(p => Field(p, name)) });
                return new { field_list = fields.ToList(), total = (long)model.points.Count };
            };
            mCalls["points/v1/points"] = r =>
            {
                Model model = FindModelOnly(Required(r, "model_id"));
                return new { model_id = model.model_id, point_list = model.points.Where(ParseFilter(r["filter"])).ToList() };
            };
            mCalls["points/v1/filter_create"] = r =>
            {
                Me(r);
                Model model = FindModelOnly(Required(r, "model_id"));
                ParseFilter(r["filter"]);
                PointFilter filter = new PointFilter { filter_name = r["filter_name"], description = r["description"], filter = r["filter"] };
                model.filters.Add(filter);
                return filter;
            };
            mCalls["points/v1/filter_update"] = r =>
            {
                Me(r);
                PointFilter filter = FindFilter(FindModelOnly(Required(r, "model_id")), Required(r, "filter_id"));
                ParseFilter(r["filter"]);
                filter.filter_name = r["filter_name"];
                filter.description = r["description"];
                filter.filter = r["filter"];
                return filter;
            };
            mCalls["points/v1/filter_delete"] = r =>
            {
                Me(r);
                Model model = FindModelOnly(Required(r, "model_id"));
                PointFilter filter = FindFilter(model, Required(r, "filter_id"));
                model.filters.Remove(filter);
                return filter;
            };
            mCalls["points/v1/filter_list"] = r =>
            {
                Model model = FindModelOnly(Required(r, "model_id"));
                return new { filter_list = model.filters.Where(f => r["filter_id"] == "" || f.filter_id == r["filter_id"]).ToList() };
            };
        }
    }
}
