using System.Diagnostics;
using System.Net;
using System.Text.RegularExpressions;

// Runs ./start.sh on a fresh database, waits until the page answers, and stops it at the end.
public class Site : IDisposable
{
    public const string Employee = "e1000000-0000-0000-0000-000000000001";
    const string Url = "http://127.0.0.1:8080/AddNewEmployee.aspx?idEmployee=" + Employee;
    static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
    readonly HttpClient http = new HttpClient();
    readonly Process server;

    public Site()
    {
        File.Delete(Path.Combine(Root, "src/App_Data/timetrack.db"));
        server = Process.Start(new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = Root });
        var deadline = DateTime.Now.AddMinutes(5);
        while (!Answers())
        {
            if (DateTime.Now > deadline || server.HasExited)
            {
                throw new TimeoutException("The page did not answer.");
            }
            Thread.Sleep(1000);
        }
    }

    bool Answers()
    {
        try
        {
            return http.GetAsync(Url).Result.IsSuccessStatusCode;
        }
        catch (AggregateException)
        {
            return false;
        }
    }

    public string Get() => http.GetStringAsync(Url).Result;

    // Posts the page's form back as a browser does: its hidden fields, then the given name/value pairs
    // (ticked grid checkboxes, combo and date values, the clicked button).
    public string Post(string page, params (string Name, string Value)[] fields)
    {
        var form = Regex.Matches(page, "type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\"")
            .Select(m => (Name: m.Groups[1].Value, Value: WebUtility.HtmlDecode(m.Groups[2].Value)))
            .Concat(fields)
            .Select(f => new KeyValuePair<string, string>(f.Name, f.Value));
        return http.PostAsync(Url, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }

    public static string Alert(string page) => Regex.Unescape(Regex.Match(page, "alert\\(\"(.*?)\"\\);").Groups[1].Value);

    public static string Grid(string page, string id) => Regex.Match(page, $"<table id=\"{id}\".*?</table>").Value;

    // Runs SQL on the site's database with the sqlite3 shell; rows by line, columns by '|'.
    public static string Sql(string sql)
    {
        var sqlite = Process.Start(new ProcessStartInfo("sqlite3", new[] { Path.Combine(Root, "src/App_Data/timetrack.db"), sql }) { RedirectStandardOutput = true });
        var output = sqlite.StandardOutput.ReadToEnd().Trim();
        sqlite.WaitForExit();
        return output;
    }

    public void Dispose()
    {
        server.Kill(true);
        server.WaitForExit();
    }
}
