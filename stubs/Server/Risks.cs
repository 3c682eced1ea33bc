// Stand-in for the risk-management web service: risks, their dashboards, approval requests and
// the signed-in user's work actions.
using System.Globalization;

namespace calronor.Server;

/// <summary>The RiskReportsSearchParam fields the app sets.</summary>
public class RiskParam
{
    public int? CurrentUserAccountID { get; set; }
    public bool? ShowAll { get; set; }
    public int? RiskStatusID { get; set; }
    public string? TargetDate { get; set; }
    public int? SectorID { get; set; }
    public int? ProjectManagerUserAccountID { get; set; }
}

/// <summary>ERiskApprovalRequestListSearch: every field is a string.</summary>
public class ApprovalSearch
{
    public string? FilterType { get; set; }
    public string? FilterBySectorId { get; set; }
    public string? FilterByDepartmentId { get; set; }
    public string? CurrentUserAccountID { get; set; }
    public string? CurrentUserSectorID { get; set; }
    public string? CurrentUserDepartmentID { get; set; }
    public string? RiskApprovalRequestTypeId { get; set; }
}

public class ApprovalRemarks
{
    public int RiskApprovalRequestID { get; set; }
    public string? Remarks { get; set; }
    public int CurrentUserAccountID { get; set; }
}

public partial class Store
{
    public decimal Score(Risk r) => R2(r.Probability * r.Impact * 10m / 25m);
    public Rank RankOf(Risk r) => D.Ranks.OrderByDescending(k => k.MinScore).First(k => Score(r) >= k.MinScore);
    public bool IsOpen(Risk r) => r.Status == 1;
    public bool Succeeded(Risk r) => !IsOpen(r) && r.ClosingReason == D.SuccessReason;
    public bool OnTime(Risk r) => !IsOpen(r) && r.Closed <= r.Target;
    public bool IsMine(Risk r, int user) => r.Owner == user || r.ActionOwner == user || Project(r.Project)?.Manager == user;

    public IEnumerable<Risk> Filter(RiskParam p)
    {
        DateTime? target = DateTime.TryParseExact(p.TargetDate, Day, Inv, DateTimeStyles.None, out var t) ? t : null;
        return D.Risks.Where(r =>
        {
            var pr = Project(r.Project);
            if (p.ShowAll != true && p.CurrentUserAccountID is int u && !IsMine(r, u)) return false;
            if (p.RiskStatusID is int st && r.Status != st) return false;
            if (target != null && Date(r.Target) > target) return false;
            if (p.SectorID is int sec && pr?.Sector != sec) return false;
            if (p.ProjectManagerUserAccountID is int pm && pr?.Manager != pm) return false;
            return true;
        });
    }

    /// <summary>The risk as an EVW_PROJECT_360 (every field a string).</summary>
    public Dictionary<string, object?> RiskView(Risk r)
    {
        var pr = Project(r.Project);
        var goal = pr == null ? null : Goal(pr.Goal);
        var rank = RankOf(r);
        var status = Find(D.RiskStatuses, r.Status);
        var projStatus = Find(D.ProjectStatuses, pr?.Actual >= 100 ? 2 : 1);
        var sector = Sector(pr?.Sector);
        var dept = Department(pr?.Department);
        var prob = Find(D.Probabilities, r.Probability);
        var imp = Find(D.Impacts, r.Impact);
        var type = Find(D.RiskTypes, r.Type);
        var cat = Find(D.RiskCategories, r.Category);
        var src = Find(D.RiskSources, r.Source);
        var strat = Find(D.Strategies, r.Strategy);
        var reason = Find(D.ClosingReasons, r.ClosingReason);
        var projectRisks = D.Risks.Where(x => x.Project == r.Project).ToList();
        var pending = D.Requests.FirstOrDefault(q => q.Risk == r.Id && q.IsPending);
        var openBoards = D.Boards.Count(b => b.Type == 6 && b.Record == r.Id && b.Status == 1);
        var v = Obj(
            ("RiskID", S(r.Id)), ("IsSuccess", IsOpen(r) ? null : Succeeded(r).ToString()),
            ("EnglishProjectStatus", projStatus?.En), ("ArabicProjectStatus", projStatus?.Ar),
            ("EnglishProjectName", pr?.En), ("ArabicProjectName", pr?.Ar), ("ProjectManager", pr == null ? null : UserName(pr.Manager)),
            ("OpenRisk", S(projectRisks.Count(IsOpen))), ("ClosedRisk", S(projectRisks.Count(x => !IsOpen(x)))),
            ("RiskName", r.Name), ("RiskDescription", r.Description),
            ("EnglishRiskTypeName", type?.En), ("ArabicRiskTypeName", type?.Ar),
            ("EnglishRiskCategoryName", cat?.En), ("ArabicRiskCategoryName", cat?.Ar),
            ("EnglishRiskRank", rank.En), ("ArabicRiskRank", rank.Ar),
            ("RiskOwner", UserName(r.Owner)), ("RiskActionOwner", UserName(r.ActionOwner)),
            ("ArabicRiskStatus", status?.Ar), ("EnglishRiskStatus", status?.En),
            ("RiskClosedAt", DateText(r.Closed)), ("TargetDate", DateText(r.Target)),
            ("EnglishRiskImpact", S(r.Impact)), ("ArabicRiskImpact", S(r.Impact)),
            ("EnglishRiskProbability", S(r.Probability)), ("ArabicRiskProbability", S(r.Probability)),
            ("IsWatchList", (rank.Id <= 3).ToString()),
            ("ArabicRiskManagementName", strat?.Ar), ("EnglishRiskManagementName", strat?.En),
            ("ArabicSectorName", sector?.Ar), ("EnglishSectorName", sector?.En),
            ("ArabicRiskSource", src?.Ar), ("EnglishRiskSource", src?.En),
            ("Budget", pr == null ? null : S(pr.Budgets.Sum(b => b[1]))), ("SpentBudget", pr == null ? null : S(pr.Budgets.Sum(b => b[2]))),
            ("CreationDate", DateText(r.Created)),
            ("RiskScore", S(Score(r))), ("GoalName", goal?.Name),
            ("ArabicProgramName", null), ("EnglishProgramName", null),
            ("ArabicDepartmentName", dept?.Ar), ("EnglishDepartmentName", dept?.En),
            ("RiskRankID", S(rank.Id)), ("RiskConsequences", r.Consequences), ("RiskTrigger", r.Trigger),
            ("ArabicClosingReason", reason?.Ar), ("EnglishClosingReason", reason?.En), ("RiskClosingRemarks", r.ClosingRemarks),
            ("ArabicRiskImpactRate", imp?.Ar), ("EnglishRiskImpactRate", imp?.En),
            ("ArabicRiskPropRate", prob?.Ar), ("EnglishRiskPropRate", prob?.En),
            ("ToBeApprovedByUserID", pending == null ? null : S(pending.PendingAt)),
            ("OpenDiscussionsCount", S(openBoards)));
        // Initial response, contingency and fallback plans, in that order; each name as the model spells it.
        string[][] names =
        {
            new[] { "InitialResponsePlan", "InitialResponsePlanProgress", "InitialResponsePlanPath", "InitialResponsePlanExecutedAt", "InitialResponsePlanProgressDetails",
                    "InitialResponsePlanFailureReason", "InitialResponsePlanResultID", "EnglishInitialResponsePlanResult", "ArabicInitialResponsePlanResult",
                    "InitialResRiskRankID", "EnglishAchievedInitialResponseRiskPriority", "ArabicAchievedInitialResponseRiskPriority", "FirstRepPlanResultEn", "FirstResPlanResultAr" },
            new[] { "ContingencyPlan", "ContingencyPlanProgress", "ContingencyPlanPath", "ContingencyPlanExecutedAt", "ContingencyPlanProgressDetails",
                    "ContingencyPlanFailureReason", "ContingencyPlanResultID", "EnglishContingencyPlanResult", "ArabicContingencyPlanResult",
                    "ContingencyPlanRiskRankID", "EnglishAchievedContingencyRiskPriority", "ArabicAchievedContingencyRiskPriority", "ContingencyPlanResultEn", "ContingencyPlanResultAr" },
            new[] { "FallBackPlan", "FallBackPlanProgress", "FallBackPlanPath", "FallBackPlanExecutedAt", "FallBackPlanProgressDetails",
                    "FallBackPlanFailureReason", "FallbackPlanResultID", "EnglishFallBackPlanResult", "ArabicFallBackPlanResult",
                    "FallBackRiskRankID", "EnglishAchievedFallBackRiskPriority", "ArabicAchievedFallBackRiskPriority", "FallbackPlanResultEn", "FallbackPlanResultAr" },
        };
        for (int i = 0; i < names.Length; i++)
        {
            var p = i < r.Plans.Count ? r.Plans[i] : null;
            var n = names[i];
            var result = Find(D.PlanResults, p?.Result);
            var achieved = D.Ranks.FirstOrDefault(k => k.Id == p?.Achieved);
            v[n[0]] = p?.Text;
            v[n[1]] = p?.Progress is decimal pg ? S(pg) : null;
            v[n[2]] = p?.File is string f ? "\\PlanFiles\\" + f : null;
            v[n[3]] = p?.Executed is int ex ? DateText(ex) : null;
            v[n[4]] = p?.Details;
            v[n[5]] = p?.FailureReason;
            v[n[6]] = result == null ? null : S(result.Id);
            v[n[7]] = v[n[12]] = result?.En;
            v[n[8]] = v[n[13]] = result?.Ar;
            v[n[9]] = achieved == null ? null : S(achieved.Id);
            v[n[10]] = achieved?.En;
            v[n[11]] = achieved?.Ar;
        }
        v["FallbackPlanProgress"] = v["FallBackPlanProgress"];
        return v;
    }

    public List<object> RelatedUsers(Risk r)
    {
        var ids = new[] { r.Owner, r.ActionOwner, Project(r.Project)?.Manager ?? 0 };
        return ids.Distinct().Select(User).Where(u => u != null).Select(UserAccount).ToList();
    }

    /// <summary>One RiskDashboards/{name} answer for the filtered risks, or null for an unknown name.</summary>
    public object? RiskDashboard(string name, RiskParam p)
    {
        var risks = Filter(p).ToList();
        List<object> Count<TKey>(Func<Risk, TKey> key, Func<TKey, (string En, string Ar, string? Color)> label, bool bar) =>
            risks.GroupBy(key).OrderBy(g => g.Key).Select(g =>
            {
                var l = label(g.Key);
                return (object)Chart(l.En, l.Ar, g.Count(), l.Color, g.Key, bar);
            }).ToList();
        (string, string, string?) Of(Named? n) => (n?.En ?? "-", n?.Ar ?? "-", null);
        object Gauge(Func<Risk, bool> good)
        {
            var closed = risks.Where(r => !IsOpen(r)).ToList();
            var value = closed.Count == 0 ? 0 : Math.Round(100.0 * closed.Count(good) / closed.Count, 2);
            return Obj(("Value", value), ("MaxValue", 100), ("Symbol", " %"));
        }
        switch (name.ToLowerInvariant())
        {
            case "perproject": return Count(r => r.Project, id => Of(Project(id)), true);
            case "perpriority": return Count(r => RankOf(r).Id, id => { var k = D.Ranks.First(x => x.Id == id); return (k.En, k.Ar, k.Color); }, false);
            case "perstatus": return Count(r => r.Status, id => Of(Find(D.RiskStatuses, id)), false);
            case "persector": return Count(r => Project(r.Project)?.Sector ?? 0, id => Of(Sector(id)), true);
            case "pergoal": return Count(r => Project(r.Project)?.Goal ?? 0, id => { var g = Goal(id); return (g?.Name ?? "-", g?.NameAr ?? "-", null); }, true);
            case "percategory": return Count(r => r.Category, id => Of(Find(D.RiskCategories, id)), false);
            case "perriskscore": return Count(r => Score(r), s => (Num(s), Num(s), null), true);
            case "efficiency": return Gauge(Succeeded);
            case "commitment": return Gauge(OnTime);
            default: return null;
        }
    }

    public Dictionary<string, object?> RequestView(Request q)
    {
        var r = Risk(q.Risk);
        var pr = r == null ? null : Project(r.Project);
        var from = User(q.From);
        var type = Find(D.RequestTypes, q.Type);
        return Obj(
            ("RiskID", S(q.Risk)), ("RiskApprovalRequestID", S(q.Id)), ("RiskName", r?.Name),
            ("EnglishProjectName", pr?.En), ("ArabicProjectName", pr?.Ar),
            ("EnglishRiskSectorName", Sector(pr?.Sector)?.En), ("ArabicRiskSectorName", Sector(pr?.Sector)?.Ar),
            ("EnglishRiskDepartmentName", Department(pr?.Department)?.En), ("ArabicRiskDepartmentName", Department(pr?.Department)?.Ar),
            ("EnglishApprovalTypeName", type?.En), ("ArabicApprovalTypeName", type?.Ar),
            ("PendingAt", UserName(q.PendingAt)), ("AssignedOn", DateText(q.Assigned)),
            ("EnglishSentFromSector", Sector(from?.Sector)?.En), ("ArabicSentFromSector", Sector(from?.Sector)?.Ar),
            ("EnglishSentFromDepartment", Department(from?.Department)?.En), ("ArabicSentFromDepartment", Department(from?.Department)?.Ar));
    }

    /// <summary>Pending requests by the filter type's rule, then by request type, risk sector and risk department.</summary>
    public List<object> SearchApprovals(ApprovalSearch s)
    {
        int me = Int(s.CurrentUserAccountID) ?? 0;
        var u = User(me);
        int? sector = Int(s.CurrentUserSectorID) ?? u?.Sector, dept = Int(s.CurrentUserDepartmentID) ?? u?.Department;
        int? type = Int(s.RiskApprovalRequestTypeId), bySector = Int(s.FilterBySectorId), byDept = Int(s.FilterByDepartmentId);
        bool Rule(Request q) => (Int(s.FilterType) ?? 1) switch
        {
            1 => q.PendingAt == me,
            2 => User(q.PendingAt)?.Department == dept,
            3 => q.From == me,
            4 => User(q.From)?.Sector == sector,
            5 => User(q.From)?.Department == dept,
            6 => User(q.PendingAt)?.Sector == sector,
            7 => User(q.PendingAt)?.Department == dept,
            8 => true,
            9 => Risk(q.Risk) is Risk r && Project(r.Project)?.Manager == me,
            _ => false,
        };
        return D.Requests.Where(q => q.IsPending && Rule(q)).Where(q =>
        {
            var pr = Risk(q.Risk) is Risk r ? Project(r.Project) : null;
            return (type == null || q.Type == type) && (bySector == null || pr?.Sector == bySector) && (byDept == null || pr?.Department == byDept);
        }).OrderByDescending(q => q.Assigned).ThenByDescending(q => q.Id).Select(q => (object)RequestView(q)).ToList();
    }

    /// <summary>Approves or rejects; null when done, otherwise the status code and why.</summary>
    public (int Code, string Why)? Decide(ApprovalRemarks a, bool approve)
    {
        var q = D.Requests.FirstOrDefault(x => x.Id == a.RiskApprovalRequestID);
        if (q == null) return (404, "No such request");
        if (!q.IsPending) return (409, "The request is no longer pending");
        if (q.PendingAt != a.CurrentUserAccountID) return (403, "The request waits on another user");
        q.Status = approve ? "Approved" : "Rejected";
        q.Remarks = a.Remarks;
        return null;
    }

    public List<object> WorkActions(int user)
    {
        var list = new List<object>();
        void Add(string code, IEnumerable<int> ids)
        {
            var l = ids.Select(i => S(i)).ToList();
            if (l.Count > 0) list.Add(Obj(("WorkActionCode", code), ("WorkActionItemIDs", l)));
        }
        Add("RISK_APPROVAL_REQUESTS", D.Requests.Where(q => q.IsPending && q.PendingAt == user).Select(q => q.Id));
        var soon = new RiskParam { CurrentUserAccountID = user, RiskStatusID = 1, TargetDate = Today.AddMonths(1).ToString(Day, Inv) };
        Add("RISK_TO_BE_CLOSED_IN_NEXT_MONTH", Filter(soon).Select(r => r.Id));
        return list;
    }
}
