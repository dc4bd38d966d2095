// Stand-in for the outside library HttpHelper (simple HTTP GET helper, global namespace).
using System;
using System.IO;
using System.Net;
using System.Text;

public enum ResultType { String, Byte }

/// <summary>What to fetch: a GET of URL through the default proxy.</summary>
public class HttpItem
{
    public string URL { get; set; }
    public string Referer { get; set; }
    public string UserAgent { get; set; }
    /// <summary>Milliseconds.</summary>
    public int Timeout { get; set; } = 100000;
    public Encoding Encoding { get; set; } = Encoding.UTF8;
    public ResultType ResultType { get; set; } = ResultType.String;
}

public class HttpResult
{
    /// <summary>Body decoded with HttpItem.Encoding (ResultType.String); "" otherwise or on failure.</summary>
    public string Html { get; set; } = "";
    /// <summary>Body bytes (ResultType.Byte); null otherwise or on failure.</summary>
    public byte[] ResultByte { get; set; }
    /// <summary>The reply's status; never OK on failure (error reply's status, else NotFound).</summary>
    public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.NotFound;
}

public class HttpHelper
{
    public HttpResult GetHtml(HttpItem item)
    {
        var result = new HttpResult();
        try
        {
            var req = (HttpWebRequest)WebRequest.Create(item.URL);
            req.Method = "GET";
            if (item.Timeout > 0) { req.Timeout = item.Timeout; req.ReadWriteTimeout = item.Timeout; }
            if (!string.IsNullOrEmpty(item.Referer)) req.Referer = item.Referer;
            if (!string.IsNullOrEmpty(item.UserAgent)) req.UserAgent = item.UserAgent;
            req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            using (var resp = (HttpWebResponse)req.GetResponse())
            using (var body = resp.GetResponseStream())
            using (var ms = new MemoryStream())
            {
                body.CopyTo(ms);
                byte[] bytes = ms.ToArray(); // fill result only once the whole body was read
                if (item.ResultType == ResultType.Byte) result.ResultByte = bytes;
                else result.Html = (item.Encoding ?? Encoding.UTF8).GetString(bytes);
                result.StatusCode = resp.StatusCode;
            }
        }
        catch (WebException ex)
        {
            var resp = ex.Response as HttpWebResponse;
            result.StatusCode = resp != null && resp.StatusCode != HttpStatusCode.OK ? resp.StatusCode : HttpStatusCode.NotFound;
            if (resp != null) resp.Close();
        }
        catch (Exception) { } // result keeps Html "", no bytes, NotFound
        return result;
    }
}
