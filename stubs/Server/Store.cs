// Stand-in for the risk-management web service: the data read from data.json, held in memory,
// and the small helpers every answer is computed with.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace calronor.Server;

public class Named { public int Id { get; set; } public string En { get; set; } = ""; public string Ar { get; set; } = ""; }
public class Rank : Named { public string Color { get; set; } = ""; public decimal MinScore { get; set; } }
public class SectorData : Named { public List<Named> Departments { get; set; } = new(); }
public class Thresholds { public decimal RiskScore { get; set; } public decimal KpiScore { get; set; } }

public class User
{
    public int Id { get; set; }
    public string UserName { get; set; } = "";
    public string Password { get; set; } = "";
    public string FirstName { get; set; } = "";
    public string LastName { get; set; } = "";
    public int? Sector { get; set; }
    public int? Department { get; set; }
    public List<string> Privileges { get; set; } = new();
    public List<int> Filters { get; set; } = new();
    public string FullName => FirstName + " " + LastName;
}

public class Plan { public int Id { get; set; } public string Name { get; set; } = ""; public string NameAr { get; set; } = ""; public int FromYear { get; set; } public int ToYear { get; set; } public int Levels { get; set; } }
public class LevelInstance { public int Id { get; set; } public int Plan { get; set; } public int? Parent { get; set; } public string Name { get; set; } = ""; public string NameAr { get; set; } = ""; }
public class Category : Named { public int Plan { get; set; } }
public class Goal { public int Id { get; set; } public int Plan { get; set; } public int Category { get; set; } public int Aim { get; set; } public string Name { get; set; } = ""; public string NameAr { get; set; } = ""; }

public class Project : Named
{
    public int Goal { get; set; }
    public int Manager { get; set; }
    public int Sector { get; set; }
    public int Department { get; set; }
    public decimal Actual { get; set; }
    public decimal Planned { get; set; }
    public int Tasks { get; set; }
    /// <summary>[year offset from this year, approved, spent]</summary>
    public List<decimal[]> Budgets { get; set; } = new();
}

public class Kpi
{
    public int Id { get; set; }
    public int Goal { get; set; }
    public string Name { get; set; } = "";
    public string NameAr { get; set; } = "";
    /// <summary>1 sum, 2 average, 3 last reading.</summary>
    public int Aggregation { get; set; }
    /// <summary>KPICalculationFrequencyTypesEnum: 1 daily .. 6 yearly.</summary>
    public int Frequency { get; set; }
    /// <summary>[periods ago, value, target]</summary>
    public List<decimal[]> Readings { get; set; } = new();
}

public class RiskPlan
{
    public string? Text { get; set; }
    public decimal? Progress { get; set; }
    public string? File { get; set; }
    public int? Executed { get; set; }
    public string? Details { get; set; }
    public int? Result { get; set; }
    public int? Achieved { get; set; }
    public string? FailureReason { get; set; }
}

public class Risk
{
    public int Id { get; set; }
    public int Project { get; set; }
    public string Name { get; set; } = "";
    public string Description { get; set; } = "";
    public int Type { get; set; }
    public int Category { get; set; }
    public int Source { get; set; }
    public int Strategy { get; set; }
    public int Probability { get; set; }
    public int Impact { get; set; }
    public int Status { get; set; }
    public int Owner { get; set; }
    public int ActionOwner { get; set; }
    public int Created { get; set; }
    public int Target { get; set; }
    public int? Closed { get; set; }
    public int? ClosingReason { get; set; }
    public string? ClosingRemarks { get; set; }
    public string? Trigger { get; set; }
    public string? Consequences { get; set; }
    public List<RiskPlan> Plans { get; set; } = new();
}

public class Request
{
    public int Id { get; set; }
    public int Risk { get; set; }
    public int Type { get; set; }
    public int From { get; set; }
    public int PendingAt { get; set; }
    public int Assigned { get; set; }
    public string Status { get; set; } = "Pending";
    public string? Remarks { get; set; }
    public bool IsPending => Status == "Pending";
}

public class Board
{
    public int Id { get; set; }
    public int CreatedBy { get; set; }
    public string Subject { get; set; } = "";
    public string Description { get; set; } = "";
    public double Minutes { get; set; }
    public bool Public { get; set; }
    public int Type { get; set; }
    public int? Record { get; set; }
    public List<int> Members { get; set; } = new();
    public int Status { get; set; } = 1;
    public string? Conclusion { get; set; }
    public string? TargetDate { get; set; }
    [JsonIgnore] public DateTime At { get; set; }
}

public class Comment
{
    public int Id { get; set; }
    public int Board { get; set; }
    public int By { get; set; }
    public string Text { get; set; } = "";
    public double Minutes { get; set; }
    [JsonIgnore] public DateTime At { get; set; }
}

public class Alert { public int User { get; set; } public int Board { get; set; } public int Type { get; set; } public int Count { get; set; } }

public class Data
{
    public Thresholds Thresholds { get; set; } = new();
    public List<User> Users { get; set; } = new();
    public List<SectorData> Sectors { get; set; } = new();
    public List<Rank> Ranks { get; set; } = new();
    public List<Named> Probabilities { get; set; } = new();
    public List<Named> Impacts { get; set; } = new();
    public List<Named> RiskTypes { get; set; } = new();
    public List<Named> RiskCategories { get; set; } = new();
    public List<Named> RiskSources { get; set; } = new();
    public List<Named> Strategies { get; set; } = new();
    public List<Named> ClosingReasons { get; set; } = new();
    public int SuccessReason { get; set; }
    public List<Named> PlanResults { get; set; } = new();
    public List<Named> RiskStatuses { get; set; } = new();
    public List<Named> ProjectStatuses { get; set; } = new();
    public List<Named> RequestTypes { get; set; } = new();
    public List<Named> BoardStatuses { get; set; } = new();
    public List<Named> BoardTypes { get; set; } = new();
    public List<Named> BoardAlertTexts { get; set; } = new();
    public List<Named> AlertTexts { get; set; } = new();
    public List<Plan> Plans { get; set; } = new();
    public List<LevelInstance> LevelInstances { get; set; } = new();
    public List<Category> Categories { get; set; } = new();
    public List<Goal> Goals { get; set; } = new();
    public List<Project> Projects { get; set; } = new();
    public List<Kpi> Kpis { get; set; } = new();
    public List<Risk> Risks { get; set; } = new();
    public List<Request> Requests { get; set; } = new();
    public List<Board> Boards { get; set; } = new();
    public List<Comment> Comments { get; set; } = new();
    public List<Alert> Alerts { get; set; } = new();
}

/// <summary>One server's state: the loaded data plus everything later requests changed.</summary>
public partial class Store
{
    public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    /// <summary>Whether the request asked for Arabic (Accept-Language).</summary>
    public static readonly AsyncLocal<bool> Arabic = new();
    /// <summary>A field sent with one name only, in the request's language.</summary>
    public static string L(string en, string ar) => Arabic.Value ? ar : en;
    public const string Day = "dd-MM-yyyy";

    public Data D { get; }
    /// <summary>The moment the data was loaded; every offset in data.json counts from it.</summary>
    public DateTime Now { get; }
    public DateTime Today => DateTime.SpecifyKind(Now.Date, DateTimeKind.Unspecified);
    public int ThisYear => Now.Year;

    public Store(string path)
    {
        var opts = new JsonSerializerOptions { PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
        D = JsonSerializer.Deserialize<Data>(File.ReadAllText(path), opts) ?? new Data();
        Now = Ms(DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified));
        foreach (var b in D.Boards) b.At = Now.AddMinutes(-b.Minutes);
        foreach (var c in D.Comments) c.At = Now.AddMinutes(-c.Minutes);
    }

    /// <summary>Drops sub-millisecond ticks so that times survive the app's millisecond formats.</summary>
    public static DateTime Ms(DateTime t) => new(t.Ticks - t.Ticks % TimeSpan.TicksPerMillisecond, t.Kind);

    public static Dictionary<string, object?> Obj(params (string Key, object? Value)[] kv)
    {
        var d = new Dictionary<string, object?>();
        foreach (var (k, v) in kv) d[k] = v;
        return d;
    }

    public static decimal R2(decimal v) => decimal.Parse(Math.Round(v, 2).ToString("0.##", Inv), Inv);
    public static decimal Avg(IEnumerable<decimal> v) { var l = v.ToList(); return l.Count == 0 ? 0 : R2(l.Average()); }
    public static string Num(decimal v) => v.ToString("#,0.##", Inv);
    public static string S(decimal v) => v.ToString(Inv);
    public static int? Int(string? s) => int.TryParse(s, NumberStyles.Integer, Inv, out var v) ? v : null;

    public DateTime Date(int offset) => Today.AddDays(offset);
    public string? DateText(int? offset) => offset is int o ? Date(o).ToString(Day, Inv) : null;

    public User? User(int id) => D.Users.FirstOrDefault(u => u.Id == id);
    public string? UserName(int id) => User(id)?.FullName;
    public static Named? Find(IEnumerable<Named> list, int? id) => list.FirstOrDefault(n => n.Id == id);
    public SectorData? Sector(int? id) => D.Sectors.FirstOrDefault(s => s.Id == id);
    public Named? Department(int? id) => D.Sectors.SelectMany(s => s.Departments).FirstOrDefault(d => d.Id == id);
    public Project? Project(int id) => D.Projects.FirstOrDefault(p => p.Id == id);
    public Goal? Goal(int id) => D.Goals.FirstOrDefault(g => g.Id == id);
    public Risk? Risk(int id) => D.Risks.FirstOrDefault(r => r.Id == id);

    public static object UserAccount(User? u) => Obj(
        ("UserAccountId", u?.Id ?? 0), ("UserName", u?.UserName), ("FirstName", u?.FirstName), ("LastName", u?.LastName),
        ("ImageURL", null), ("SectorID", u?.Sector), ("DepartmentID", u?.Department));

    /// <summary>A PieChartDataContainer (or, with a bar flag, a BarChartDataContainer).</summary>
    public static Dictionary<string, object?> Chart(string en, string ar, decimal value, string? color, object? id, bool bar)
    {
        var d = Obj(("ArabicKey", ar), ("EnglishKey", en), ("DisplayedValue", Num(value)), ("Value", value), ("Color", color), ("EntityID", id is IFormattable f ? f.ToString(null, Inv) : id?.ToString()));
        if (bar) d["ItemType"] = 0;
        return d;
    }
}
