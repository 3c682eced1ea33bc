// Stand-in for the risk-management web service: the routes of src/Webservices.cs under /api, and the
// plan files at /PlanFiles. Start: dotnet run --project stubs/Server -- --urls http://127.0.0.1:8000
using System.Globalization;
using System.Text.Encodings.Web;
using Microsoft.Extensions.FileProviders;

namespace calronor.Server;

public static class Program
{
    public static void Main(string[] args) => StubServer.Create(args).Run();
}

public static class StubServer
{
    /// <summary>Builds the server with freshly loaded data (data.json beside the binary unless a path is given).</summary>
    public static WebApplication Create(string[] args, string? dataPath = null)
    {
        dataPath = Path.GetFullPath(dataPath ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
        var s = new Store(dataPath);
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.ConfigureHttpJsonOptions(o =>
        {
            o.SerializerOptions.PropertyNamingPolicy = null;
            o.SerializerOptions.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
        });
        var app = builder.Build();
        // The answers' single-name fields follow the language the app asks for.
        app.Use((context, next) =>
        {
            var language = context.Request.GetTypedHeaders().AcceptLanguage.OrderByDescending(l => l.Quality ?? 1).FirstOrDefault();
            Store.Arabic.Value = language?.Value.Value?.StartsWith("ar", StringComparison.OrdinalIgnoreCase) == true;
            return next(context);
        });

        var files = Path.Combine(Path.GetDirectoryName(dataPath)!, "PlanFiles");
        if (Directory.Exists(files))
            app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(files), RequestPath = "/PlanFiles" });

        // Every handler runs under the store's lock: answers read, and posts change, the one in-memory state.
        IResult Do(Func<object?> f) { lock (s) { var r = f(); return r is IResult ir ? ir : r == null ? Results.NotFound() : Results.Ok(r); } }
        object Text(object v) => new Dictionary<string, string?> { ["Text"] = v.ToString() };
        DateTime? Day(string? v) => DateTime.TryParseExact(v, Store.Day, Store.Inv, DateTimeStyles.None, out var d) ? d : null;
        var D = s.D;
        var api = app.MapGroup("/api");

        // Account and home page
        api.MapPost("Account/Login", (LoginIn i) => Do(() => Store.UserAccount(
            D.Users.FirstOrDefault(u => string.Equals(u.UserName, i.UserName, StringComparison.OrdinalIgnoreCase) && u.Password == i.Password))));
        api.MapGet("Account/HasPrev", (int? userId, string? objectCode, string? elementCode) => Do(() =>
            Text((s.User(userId ?? 0)?.Privileges.Contains(objectCode + "/" + elementCode, StringComparer.OrdinalIgnoreCase) ?? false).ToString())));
        api.MapGet("WorkActions", (int? userId) => Do(() => s.WorkActions(userId ?? 0)));
        api.MapGet("SystemNotifications/Counts", (int? userId) => Do(() =>
        {
            var alerts = s.PlanAlerts();
            return Enumerable.Range(1, 7).Select(t => new { AlertType = t, AlertsCount = alerts.Count(a => a.Type == t) }).ToList();
        }));
        api.MapGet("SystemNotifications", (int? userId, int? alertType) => Do(() => s.PlanAlerts()
            .Where(a => (alertType ?? 0) == 0 || a.Type == alertType).Select(a => new { AlertTitle = a.Title, AlertType = a.Type }).ToList()));
        api.MapGet("Users", () => Do(() => D.Users.Select(Store.UserAccount).ToList()));

        // Discussion boards
        api.MapGet("DiscussionBoards/Notifications", (int? userId) => Do(() => s.BoardAlerts(userId ?? 0)));
        api.MapGet("DiscussionBoards/Statuses", () => Do(() => D.BoardStatuses.Select(x => new { DiscussionBoardStatusID = x.Id, NameAr = x.Ar, NameEn = x.En }).ToList()));
        api.MapGet("DiscussionBoards/Types", () => Do(() => D.BoardTypes.Select(x => new { FinancialEntityTypeID = x.Id, NameAr = x.Ar, NameEn = x.En }).ToList()));
        api.MapGet("DiscussionBoards/{id:int}", (int id, int? userId) => Do(() => s.Board(id) is Board b ? s.BoardView(b, userId ?? 0) : null));
        api.MapPost("DiscussionBoards", (BoardIn i) => Do(() =>
            i.DiscussionBoardId != 0 && s.Board(i.DiscussionBoardId) == null ? null : s.BoardView(s.SaveBoard(i), i.CreatedBy)));
        api.MapPost("DiscussionBoards/Conclusion", (ConclusionIn i) => Do(() => s.Conclude(i) is Board b ? s.BoardView(b, i.UserAccountId) : null));
        api.MapPost("DiscussionBoards/Search", (BoardSearch i) => Do(() => s.SearchBoards(i)));
        api.MapGet("DiscussionBoards/{id:int}/Comments", (int id, int? userId, string? from, string? to) => Do(() =>
            s.Board(id) == null ? null : (object?)s.Comments(id, userId ?? 0, from, to) ?? Results.BadRequest("Dates must read dd-MM-yyyy-hh-mm-ss-fff-tt or -")));
        api.MapPost("DiscussionBoards/Comments", (CommentIn i) => Do(() => s.AddComment(i) is Comment c ? s.CommentView(c) : null));

        // Risks
        api.MapGet("Sectors", () => Do(() => D.Sectors.Select(x => new { SectorID = x.Id, NameEn = x.En, NameAr = x.Ar }).ToList()));
        api.MapGet("Sectors/{id:int}/Departments", (int id) => Do(() =>
            s.Sector(id)?.Departments.Select(x => new { DepartmentID = x.Id.ToString(Store.Inv), NameEn = x.En, NameAr = x.Ar }).ToList()));
        api.MapGet("RiskApprovals/Types", () => Do(() => D.RequestTypes.Select(x => new { RiskApprovalRequestTypeID = x.Id.ToString(Store.Inv), NameEn = x.En, NameAr = x.Ar }).ToList()));
        api.MapGet("RiskApprovals/Filters", (int? userId) => Do(() => s.User(userId ?? 0)?.Filters ?? new List<int>()));
        api.MapPost("RiskApprovals/Search", (ApprovalSearch i) => Do(() => s.SearchApprovals(i)));
        foreach (var (path, approve) in new[] { ("RiskApprovals/Approve", true), ("RiskApprovals/Reject", false) })
            api.MapPost(path, (ApprovalRemarks i) => Do(() => s.Decide(i, approve) is var (code, why)
                ? Results.Text(why, statusCode: code) : Text(approve ? "Approved" : "Rejected")));
        api.MapGet("Risks/{id:int}", (int id) => Do(() => s.Risk(id) is Risk r ? s.RiskView(r) : null));
        api.MapGet("Risks/{id:int}/RelatedUsers", (int id) => Do(() => s.Risk(id) is Risk r ? s.RelatedUsers(r) : null));
        api.MapPost("Risks/Search", (RiskParam p) => Do(() => s.Filter(p).Select(s.RiskView).ToList()));
        api.MapPost("RiskDashboards/{name}", (string name, RiskParam p) => Do(() => s.RiskDashboard(name, p)));

        // Strategic planning
        api.MapGet("StrategicPlans", (int? year) => Do(() => s.PlanFor(year ?? s.ThisYear) is Plan p ? s.PlanSummary(p) : null));
        api.MapGet("StrategicPlans/{id:int}/LevelInstances", (int id, int? parentId) => Do(() => s.LevelInstances(id, parentId)));
        api.MapGet("StrategicPlans/{id:int}/Categories", (int id) => Do(() => s.Categories(id)));
        api.MapGet("StrategicPlans/{id:int}/Goals", (int id, int? categoryId, int? levelInstanceId) => Do(() => s.Goals(id, categoryId, levelInstanceId)));
        api.MapGet("Goals/{id:int}/Projects", (int id) => Do(() => s.Projects(id)));
        api.MapGet("Dashboard360/{kind}/{id:int}", (string kind, int id, int? planId) => Do(() => s.Dashboard360(kind, id, planId)));
        api.MapGet("PlanDashboards/{level}/{chart}", (string level, string chart, int? year) => Do(() => s.PlanDashboard(level, chart, year ?? s.ThisYear)));
        api.MapGet("KPIs/{id:int}", (int id) => Do(() => D.Kpis.FirstOrDefault(k => k.Id == id) is Kpi k ? s.KpiView(k) : null));
        api.MapGet("KPIs/{id:int}/Readings", (int id, string? from, string? to, int? aggregationMethodId, int? frequencyTypeId) => Do(() =>
            D.Kpis.FirstOrDefault(k => k.Id == id) is Kpi k ? s.KpiReadings(k, Day(from), Day(to), aggregationMethodId) : null));

        return app;
    }
}

public class LoginIn { public string? UserName { get; set; } public string? Password { get; set; } }
