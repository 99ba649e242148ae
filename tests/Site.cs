/*
 * Gives every test class its way to the running site: it posts forms to the web service methods
 * with the day's checkey and parses the JSON answers.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

//调用运行中的站点（run.sh test 启动于 127.0.0.1:8080）
static class Site
{
    public const string Url = "http://127.0.0.1:8080";

    //仓库根目录（tests/bin/Debug/net48/ 往上四级）
    public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));

    public static string Setting(string key)
    {
        // Reads the value of the first add element with that key in src/Web.config; a missing key
        // throws.
        return XDocument.Load(Path.Combine(Root, "src/Web.config")).Descendants("add")
            .First(e => (string)e.Attribute("key") == key).Attribute("value").Value;
    }

    //客户端按服务器日期计算的 checkey
    public static string Key
    {
        // Month and day are appended without leading zeros: month 5, day 3 gives the suffix 53.
        get { return "YOUR_CHECK_KEY" + DateTime.Now.Month + DateTime.Now.Day; }
    }

    //fields：字段名、值交替
    public static string Call(string method, params string[] fields)
    {
        // checkey goes in first, so a field named checkey replaces it, as HostTests does.
        var form = new NameValueCollection { { "checkey", Key } };
        // fields must come in pairs, and a later duplicate name overwrites the earlier value.
        for (int i = 0; i < fields.Length; i += 2)
        {
            form[fields[i]] = fields[i + 1];
        }
        return Post(Url + "/taltevan/OpenAPIV1.asmx/" + method, form);
    }

    public static JObject Json(string method, params string[] fields)
    {
        return JObject.Parse(Call(method, fields));
    }

    public static JArray Data(string method, params string[] fields)
    {
        // Works only for methods whose data is an array; otherwise the cast fails.
        return (JArray)Json(method, fields)["data"];
    }

    public static string Post(string url, NameValueCollection form)
    {
        using (var client = new WebClient())
        {
            // Replies are read as UTF-8.
            return Encoding.UTF8.GetString(client.UploadValues(url, form));
        }
    }
}
