/*
 * Provides two helpers: a form POST to the express-tracking URL from settings, and a writer that
 * saves a base64 image under the site's upload/head folder and returns its site path.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using CFTool.Request;

namespace CFDBTool.Common
{
    public static class ToolCommon
    {
        //快递100 实时查询
        public static string kuaidi100_query(QueryTrackReq req)
        {
            using (var client = new WebClient())
            {
                // param carries the JSON text produced by QueryTrackParam.ToString.
                var form = new NameValueCollection
                {
                    { "customer", req.customer },
                    { "sign", req.sign },
                    { "param", req.param.ToString() }
                };
                byte[] answer = client.UploadValues(System.Configuration.ConfigurationManager.AppSettings["express_url"], form);
                // The reply is decoded as UTF-8 and returned unparsed.
                return Encoding.UTF8.GetString(answer);
            }
        }

        //保存 base64 图片为 upload/head/<name>.jpg
        public static string base64ToImg(string base64, string name)
        {
            // Accepts either bare base64 or a data URL; 7 is the length of "base64,", so only the
            // text after it is decoded.
            int start = base64.IndexOf("base64,");
            byte[] bytes = Convert.FromBase64String(start < 0 ? base64 : base64.Substring(start + 7));
            string dir = Path.Combine(HttpRuntime.AppDomainAppPath, "upload", "head");
            Directory.CreateDirectory(dir);
            // Saving again under the same name overwrites the earlier file.
            File.WriteAllBytes(Path.Combine(dir, name + ".jpg"), bytes);
            return "/upload/head/" + name + ".jpg";
        }
    }
}
