// Stand-in for the risk-management web service: discussion boards, their comments and the
// unread alerts they raise.
using System.Globalization;

namespace calronor.Server;

public class BoardSearch
{
    public string? RiskId { get; set; }
    public string? FinancialEntityTypeId { get; set; }
    public string? SearchText { get; set; }
    public bool UnreadOnly { get; set; }
    public bool IsNewSearch { get; set; }
    public int PageSize { get; set; }
    public int PageIndex { get; set; }
    public int UserAccountId { get; set; }
}

public class BoardIn
{
    public int DiscussionBoardId { get; set; }
    public int CreatedBy { get; set; }
    public string? Subject { get; set; }
    public string? Description { get; set; }
    public string? TargetDate { get; set; }
    public bool IsPublic { get; set; }
    public int? EntityRecordId { get; set; }
    public int FinancialEntityTypeId { get; set; }
    public int[]? CustomMemberUserAccountIds { get; set; }
}

public class ConclusionIn { public int DiscussionBoardId { get; set; } public string? ResultSummary { get; set; } public int UserAccountId { get; set; } }
public class CommentIn { public int DiscussionBoardId { get; set; } public int CreatedBy { get; set; } public string? Text { get; set; } }

public partial class Store
{
    const string Stamp = "dd-MM-yyyy-hh-mm-ss-fff-tt", Shown = "dd-MM-yyyy hh:mm:ss:fff tt";
    public const int NewThread = 1, NewPart = 2, ClosedThread = 3;

    public Board? Board(int id) => D.Boards.FirstOrDefault(b => b.Id == id);
    public static bool CanSee(Board b, int user) => b.Public || b.CreatedBy == user || b.Members.Contains(user);
    public int Unread(int board, int user) => D.Alerts.Where(a => a.Board == board && a.User == user).Sum(a => a.Count);

    /// <summary>Adds one unread alert of the type for every user who may see the board, except the one acting.</summary>
    void Raise(Board b, int type, int actor)
    {
        foreach (var u in D.Users.Where(u => u.Id != actor && CanSee(b, u.Id)))
        {
            var a = D.Alerts.FirstOrDefault(x => x.User == u.Id && x.Board == b.Id && x.Type == type);
            if (a == null) D.Alerts.Add(new Alert { User = u.Id, Board = b.Id, Type = type, Count = 1 });
            else a.Count++;
        }
    }

    public Dictionary<string, object?> BoardView(Board b, int user) => Obj(
        ("DiscussionBoardId", b.Id), ("CreatedBy", b.CreatedBy), ("Subject", b.Subject), ("Description", b.Description),
        ("TargetDate", b.TargetDate), ("ConclusionText", b.Conclusion), ("CreationDate", b.At.ToString(Day, Inv)),
        ("IsPublic", b.Public), ("EntityRecordId", b.Record), ("FinancialEntityTypeId", b.Type),
        ("UnreadNotifications", Unread(b.Id, user)), ("ParticipantCount", D.Comments.Count(c => c.Board == b.Id)),
        ("HasCustomTeam", !b.Public), ("CustomMemberUserAccountIds", b.Members.ToArray()), ("Status", b.Status));

    public object SearchBoards(BoardSearch s)
    {
        int u = s.UserAccountId;
        int? risk = s.RiskId == "-" ? null : Int(s.RiskId), type = s.FinancialEntityTypeId == "-" ? null : Int(s.FinancialEntityTypeId);
        var text = s.SearchText?.Trim();
        var found = D.Boards.Where(b => CanSee(b, u)
                && (risk == null || b.Record == risk)
                && (type == null || b.Type == type)
                && (string.IsNullOrEmpty(text) || b.Subject.Contains(text, StringComparison.OrdinalIgnoreCase) || b.Description.Contains(text, StringComparison.OrdinalIgnoreCase))
                && (!s.UnreadOnly || Unread(b.Id, u) > 0))
            .OrderByDescending(b => b.At).ThenByDescending(b => b.Id).ToList();
        int size = s.PageSize > 0 ? s.PageSize : 8;
        var page = found.Skip(Math.Max(0, s.PageIndex) * size).Take(size).Select(b => BoardView(b, u)).ToList();
        return Obj(("Result", page), ("TotalRecordsCount", found.Count));
    }

    public Board SaveBoard(BoardIn i)
    {
        var b = Board(i.DiscussionBoardId);
        bool isNew = b == null;
        if (b == null)
        {
            b = new Board
            {
                Id = D.Boards.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1, CreatedBy = i.CreatedBy, At = Ms(DateTime.Now), Status = 1,
                Type = i.FinancialEntityTypeId > 0 ? i.FinancialEntityTypeId : 4, Record = i.EntityRecordId > 0 ? i.EntityRecordId : null,
            };
            D.Boards.Add(b);
        }
        b.Subject = i.Subject ?? "";
        b.Description = i.Description ?? "";
        b.TargetDate = i.TargetDate;
        b.Public = i.IsPublic;
        b.Members = i.IsPublic ? new List<int>() : (i.CustomMemberUserAccountIds ?? Array.Empty<int>()).Distinct().ToList();
        if (isNew) Raise(b, NewThread, b.CreatedBy);
        return b;
    }

    public Board? Conclude(ConclusionIn c)
    {
        var b = Board(c.DiscussionBoardId);
        if (b == null) return null;
        b.Conclusion = c.ResultSummary;
        b.Status = 2;
        Raise(b, ClosedThread, c.UserAccountId);
        return b;
    }

    public object CommentView(Comment c) => Obj(
        ("DiscussionBoardParticipantId", c.Id), ("Text", c.Text), ("CreatedBy", c.By), ("CreatedByName", UserName(c.By)),
        ("CreatedAt", c.At.ToString(Shown, Inv)), ("DiscussionBoardId", c.Board));

    static bool ParseStamp(string? s, out DateTime? t)
    {
        t = null;
        if (string.IsNullOrEmpty(s) || s == "-") return true;
        if (!DateTime.TryParseExact(s, Stamp, Inv, DateTimeStyles.None, out var v)) return false;
        t = v;
        return true;
    }

    /// <summary>
    /// Newest first. Without a lower bound: the 5 newest, before the upper bound when there is one
    /// (the oldest comment the app shows). With one: all after it, up to and including the upper bound.
    /// Reading clears the reader's unread alerts of the board. Null when a date is malformed.
    /// </summary>
    public List<object>? Comments(int board, int user, string? from, string? to)
    {
        if (!ParseStamp(from, out var f) || !ParseStamp(to, out var t)) return null;
        var all = D.Comments.Where(c => c.Board == board).OrderByDescending(c => c.At).ThenByDescending(c => c.Id);
        var list = f == null
            ? all.Where(c => t == null || c.At < t).Take(5)
            : all.Where(c => c.At > f && (t == null || c.At <= t));
        D.Alerts.RemoveAll(a => a.User == user && a.Board == board);
        return list.Select(CommentView).ToList();
    }

    public Comment? AddComment(CommentIn i)
    {
        var b = Board(i.DiscussionBoardId);
        if (b == null) return null;
        var at = Ms(DateTime.Now);
        var last = D.Comments.Where(c => c.Board == b.Id).Select(c => c.At).DefaultIfEmpty(DateTime.MinValue).Max();
        if (at <= last) at = last.AddMilliseconds(1);
        var c = new Comment { Id = D.Comments.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1, Board = b.Id, By = i.CreatedBy, Text = i.Text ?? "", At = at };
        D.Comments.Add(c);
        Raise(b, NewPart, c.By);
        return c;
    }

    public List<object> BoardAlerts(int user) => D.Alerts.Where(a => a.User == user && a.Count > 0)
        .GroupBy(a => (a.Type, a.Board)).OrderBy(g => g.Key.Type).ThenBy(g => g.Key.Board).Select(g =>
        {
            int n = g.Sum(a => a.Count);
            var text = Find(D.BoardAlertTexts, g.Key.Type);
            var subject = Board(g.Key.Board)?.Subject ?? "";
            return (object)Obj(("DiscussionBoardNotificationTypeID", g.Key.Type),
                ("DisplayMessageAr", string.Format(Inv, text?.Ar ?? "{1}", n, subject)),
                ("DisplayMessageEn", string.Format(Inv, text?.En ?? "{1}", n, subject)),
                ("NotificationsCount", n), ("EntityID", g.Key.Board));
        }).ToList();
}
