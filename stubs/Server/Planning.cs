// Stand-in for the risk-management web service: the strategic plan, its figures aggregated upward
// from projects, risks and KPIs, its dashboards, KPI readings and the system notifications.
namespace calronor.Server;

/// <summary>What an item of the plan adds up to: progress (averaged over its children), its projects and KPIs.</summary>
public record Agg(decimal Actual, decimal Planned, List<Project> Projects, List<Kpi> Kpis, int Goals);

public partial class Store
{
    public Agg OfProject(Project p) => new(p.Actual, p.Planned, new() { p }, new(), 0);

    public Agg Combine(IEnumerable<Agg> children, IEnumerable<Kpi>? kpis = null, int goals = 0)
    {
        var l = children.ToList();
        return new(Avg(l.Select(a => a.Actual)), Avg(l.Select(a => a.Planned)), l.SelectMany(a => a.Projects).ToList(),
            l.SelectMany(a => a.Kpis).Concat(kpis ?? Enumerable.Empty<Kpi>()).ToList(), goals + l.Sum(a => a.Goals));
    }

    public Agg OfGoal(Goal g) => Combine(D.Projects.Where(p => p.Goal == g.Id).Select(OfProject), D.Kpis.Where(k => k.Goal == g.Id), 1);
    public Agg OfInstance(LevelInstance li) => li.Parent == null
        ? Combine(D.LevelInstances.Where(x => x.Parent == li.Id).Select(OfInstance))
        : Combine(D.Goals.Where(g => g.Aim == li.Id).Select(OfGoal));
    public Agg OfCategory(Category c, int? plan) => Combine(D.Goals.Where(g => g.Category == c.Id && (plan == null || g.Plan == plan)).Select(OfGoal));
    public Agg OfPlan(Plan p) => p.Levels > 0
        ? Combine(D.LevelInstances.Where(x => x.Plan == p.Id && x.Parent == null).Select(OfInstance))
        : Combine(D.Goals.Where(g => g.Plan == p.Id).Select(OfGoal));

    decimal Budget(Agg a, int? year, int column) => a.Projects.Sum(p => p.Budgets.Where(b => year == null || ThisYear + (int)b[0] == year).Sum(b => b[column]));
    public decimal Approved(Agg a, int? year = null) => Budget(a, year, 1);
    public decimal Spent(Agg a, int? year = null) => Budget(a, year, 2);
    public IEnumerable<Risk> OpenRisks(Agg a) => a.Projects.SelectMany(p => D.Risks.Where(r => r.Project == p.Id && IsOpen(r)));
    public decimal RiskScore(Agg a) => Avg(OpenRisks(a).Select(Score));
    public decimal KpiScore(Agg a) => Avg(a.Kpis.Select(k => KpiTotals(k, null, null, null).Score));

    Dictionary<string, object?> Figures(Dictionary<string, object?> d, Agg a)
    {
        d["ActualProgress"] = a.Actual; d["PlannedProgress"] = a.Planned;
        d["KPIScore"] = KpiScore(a); d["RiskScore"] = RiskScore(a);
        d["ApprovedBudget"] = (int)Approved(a); d["SpentBudget"] = (int)Spent(a);
        return d;
    }

    public Plan? PlanFor(int year) => D.Plans.FirstOrDefault(p => ThisYear + p.FromYear <= year && year <= ThisYear + p.ToYear);

    public object PlanSummary(Plan p)
    {
        var a = OfPlan(p);
        return Figures(Obj(("SWOTAnalysisID", p.Id), ("Name", L(p.Name, p.NameAr)), ("FromYear", ThisYear + p.FromYear), ("ToYear", ThisYear + p.ToYear),
            ("GoalsCount", a.Goals), ("ProjectsCount", a.Projects.Count), ("LevelConfiguration", p.Levels)), a);
    }

    public List<object> LevelInstances(int plan, int? parent) => D.LevelInstances.Where(x => x.Plan == plan && x.Parent == parent).Select(x =>
    {
        var a = OfInstance(x);
        int order = x.Parent == null ? 1 : 2;
        return (object)Figures(Obj(("SWOTAnalysisId", plan), ("SWOTAnalysisLastLevelInstanceID", x.Id), ("SWOTAnalysisLastLevelID", order),
            ("LevelOrder", order), ("Name", L(x.Name, x.NameAr)), ("KPIsCount", a.Kpis.Count)), a);
    }).ToList();

    public List<object> Categories(int plan) => D.Categories.Where(c => c.Plan == plan).Select(c =>
    {
        var a = OfCategory(c, plan);
        return (object)Figures(Obj(("SWOTAnalysisId", plan), ("SWOTAnalysisGoalCategoryId", c.Id), ("NameAr", c.Ar), ("NameEn", c.En),
            ("GoalsCount", a.Goals), ("KPIsCount", a.Kpis.Count)), a);
    }).ToList();

    /// <summary>Goals of the plan, of a category, and under a level instance (an aim, or a theme's aims).</summary>
    public List<object> Goals(int plan, int? category, int? instance) => D.Goals.Where(g => g.Plan == plan
            && (category == null || g.Category == category)
            && (instance == null || g.Aim == instance || D.LevelInstances.Any(x => x.Id == g.Aim && x.Parent == instance)))
        .Select(g =>
        {
            var a = OfGoal(g);
            return (object)Figures(Obj(("SWOTAnalysisId", g.Plan), ("SWOTAnalysisGoalId", g.Id), ("SWOTAnalysisGoalCategoryId", g.Category),
                ("Name", L(g.Name, g.NameAr)), ("ProjectsCount", a.Projects.Count), ("KPIsCount", a.Kpis.Count)), a);
        }).ToList();

    public List<object> Projects(int goal) => D.Projects.Where(p => p.Goal == goal).Select(p =>
    {
        var a = OfProject(p);
        return (object)Obj(("ProjectId", p.Id), ("SWOTAnalysisGoalId", goal), ("NameAr", p.Ar), ("NameEn", p.En),
            ("ActualProgress", p.Actual), ("PlannedProgress", p.Planned), ("RiskScore", RiskScore(a)), ("TasksCount", p.Tasks),
            ("ApprovedBudget", (int)Approved(a)), ("SpentBudget", (int)Spent(a)));
    }).ToList();

    public List<object> RisksPerPriority(IEnumerable<Risk> risks) => risks.GroupBy(RankOf).OrderBy(g => g.Key.Id)
        .Select(g => (object)Chart(g.Key.En, g.Key.Ar, g.Count(), g.Key.Color, g.Key.Id, false)).ToList();

    /// <summary>An EDashboard360Container for Plan, Theme, Aim, Category, Goal or Project; null when there is no such item.</summary>
    public object? Dashboard360(string kind, int id, int? plan)
    {
        (string Title, Agg Agg)? item = kind.ToLowerInvariant() switch
        {
            "plan" => D.Plans.FirstOrDefault(p => p.Id == id) is Plan p ? (L(p.Name, p.NameAr), OfPlan(p)) : null,
            "theme" or "aim" => D.LevelInstances.FirstOrDefault(x => x.Id == id) is LevelInstance li ? (L(li.Name, li.NameAr), OfInstance(li)) : null,
            "category" => D.Categories.FirstOrDefault(c => c.Id == id) is Category c ? (L(c.En, c.Ar), OfCategory(c, plan > 0 ? plan : null)) : null,
            "goal" => Goal(id) is Goal g ? (L(g.Name, g.NameAr), OfGoal(g)) : null,
            "project" => Project(id) is Project pr ? (L(pr.En, pr.Ar), OfProject(pr)) : null,
            _ => null,
        };
        if (item is not var (title, a)) return null;
        return Obj(("Title", title), ("ActualProgress", a.Actual), ("PlannedProgress", a.Planned),
            ("TotalApprovedBudget", Approved(a)), ("TotalSpentBudget", Spent(a)),
            ("YearlyApprovedBudget", Approved(a, ThisYear)), ("YearlySpentBudget", Spent(a, ThisYear)),
            ("RiskScore", RiskScore(a)), ("RisksPerPriority", RisksPerPriority(OpenRisks(a))),
            ("KPIScore", KpiScore(a)),
            ("KPIScorePerItem", a.Kpis.Select(k => (object)Chart(k.Name, k.NameAr, KpiTotals(k, null, null, null).Score, null, k.Id, true)).ToList()));
    }

    /// <summary>PlanDashboards/{Themes|Aims|Categories|Goals}/{SPI|Budget|RiskScore|KPIScore} for the plan covering the year.</summary>
    public object? PlanDashboard(string level, string chart, int year)
    {
        var plan = PlanFor(year);
        int pid = plan?.Id ?? -1;
        List<(int Id, string En, string Ar, Agg Agg)>? items = level.ToLowerInvariant() switch
        {
            "themes" => D.LevelInstances.Where(x => x.Plan == pid && x.Parent == null).Select(x => (x.Id, x.Name, x.NameAr, OfInstance(x))).ToList(),
            "aims" => D.LevelInstances.Where(x => x.Plan == pid && x.Parent != null).Select(x => (x.Id, x.Name, x.NameAr, OfInstance(x))).ToList(),
            "categories" => D.Categories.Where(c => c.Plan == pid).Select(c => (c.Id, c.En, c.Ar, OfCategory(c, pid))).ToList(),
            "goals" => D.Goals.Where(g => g.Plan == pid).Select(g => (g.Id, g.Name, g.NameAr, OfGoal(g))).ToList(),
            _ => null,
        };
        if (items == null) return null;
        List<object> Bars(Func<Agg, decimal> value) => items.Select(i => (object)Chart(i.En, i.Ar, value(i.Agg), null, i.Id, true)).ToList();
        object Pair(Func<Agg, decimal> first, Func<Agg, decimal> second) =>
            Obj(("Series1Label", null), ("Series2Label", null), ("Series1Data", Bars(first)), ("Series2Data", Bars(second)));
        return chart.ToLowerInvariant() switch
        {
            "spi" => Pair(a => a.Actual, a => a.Planned),
            "budget" => Pair(a => Spent(a, year), a => Approved(a, year)),
            "riskscore" => Bars(RiskScore),
            "kpiscore" => Bars(KpiScore),
            _ => null,
        };
    }

    public object KpiView(Kpi k) => Obj(("KPIID", k.Id), ("Name", L(k.Name, k.NameAr)), ("KPIAggregationMethodID", k.Aggregation), ("KPICalculationFrequencyTypeID", k.Frequency));

    DateTime Step(Kpi k, DateTime d, int n) => k.Frequency switch
    {
        1 => d.AddDays(n), 2 => d.AddDays(7 * n), 3 => d.AddMonths(n), 4 => d.AddMonths(3 * n), 5 => d.AddMonths(6 * n), _ => d.AddYears(n),
    };

    public static decimal KpiScoreOf(decimal value, decimal target) => target == 0 ? 0 : R2(Math.Clamp(10 * value / target, 0, 10));

    static decimal Aggregate(int method, List<decimal> v) => v.Count == 0 ? 0 : method switch { 1 => v.Sum(), 3 => v[^1], _ => R2(v.Average()) };

    /// <summary>The KPI's readings between the dates (inclusive, oldest first) and their totals by the aggregation method.</summary>
    public (List<(DateTime Date, decimal Value, decimal Target)> Readings, decimal Value, decimal Target, decimal Score) KpiTotals(Kpi k, DateTime? from, DateTime? to, int? method)
    {
        var list = k.Readings.Select(r => (Date: Step(k, Today, -(int)r[0]), Value: r[1], Target: r[2]))
            .Where(r => (from == null || r.Date >= from) && (to == null || r.Date <= to)).OrderBy(r => r.Date).ToList();
        int m = method > 0 ? method.Value : k.Aggregation;
        decimal value = Aggregate(m, list.Select(r => r.Value).ToList()), target = Aggregate(m, list.Select(r => r.Target).ToList());
        return (list, value, target, KpiScoreOf(value, target));
    }

    public object KpiReadings(Kpi k, DateTime? from, DateTime? to, int? method)
    {
        var t = KpiTotals(k, from, to, method);
        return Obj(("KPIID", k.Id), ("TotalValue", t.Value), ("TotalTarget", t.Target), ("TotalScore", t.Score),
            ("ReadingsResults", t.Readings.Select(r => (object)Obj(
                ("ReadingStartDate", Step(k, r.Date, -1).AddDays(1)), ("ReadingDate", r.Date.ToString("dd/MM/yyyy", Inv)),
                ("ReadingValue", r.Value), ("ReadingTarget", r.Target), ("ReadingScore", KpiScoreOf(r.Value, r.Target)),
                ("FormattedReadingValue", Num(r.Value)), ("FormattedReadingTarget", Num(r.Target)),
                ("CompareToTargetPer", r.Target == 0 ? 0 : R2(100 * r.Value / r.Target)), ("ReadingsCount", 1))).ToList()));
    }

    /// <summary>Alerts (AlertTypeEnum 1..7) drawn from the goals' and projects' figures against the thresholds.</summary>
    public List<(int Type, string Title)> PlanAlerts()
    {
        var t = D.Thresholds;
        var list = new List<(int, string)>();
        void Add(int type, string name, decimal a, decimal b) =>
            list.Add((type, string.Format(Inv, Find(D.AlertTexts, type) is Named text ? L(text.En, text.Ar) : "{0}", name, Num(a), Num(b))));
        foreach (var g in D.Goals)
        {
            var a = OfGoal(g);
            var name = L(g.Name, g.NameAr);
            if (a.Actual < a.Planned) Add(1, name, a.Actual, a.Planned);
            if (a.Kpis.Count > 0 && KpiScore(a) < t.KpiScore) Add(3, name, KpiScore(a), t.KpiScore);
            if (RiskScore(a) > t.RiskScore) Add(6, name, RiskScore(a), t.RiskScore);
            if (Spent(a) > Approved(a)) Add(7, name, Spent(a), Approved(a));
        }
        foreach (var p in D.Projects)
        {
            var a = OfProject(p);
            var name = L(p.En, p.Ar);
            if (a.Actual < a.Planned) Add(2, name, a.Actual, a.Planned);
            if (Spent(a) > Approved(a)) Add(4, name, Spent(a), Approved(a));
            if (RiskScore(a) > t.RiskScore) Add(5, name, RiskScore(a), t.RiskScore);
        }
        return list.OrderBy(x => x.Item1).ToList();
    }
}
