/*
 * Calls the risk management web service at the address stored in Settings.WebServiceAddress,
 * in the app's language (Accept-Language).
 * Every call hands its answer, as raw JSON, to a ResponseDelegate on the main thread; a failed
 * call passes isSuccess false and a message from the resources.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using calronor.Models;
using calronor.Resx;
using Xamarin.Forms;

namespace calronor
{
    public static class Webservices
    {
        /// <summary>
        /// Within this class the isCachedData argument is always false, because Send passes false
        /// on every path. When isSuccess is false, response holds a localized message from
        /// AppResources rather than server JSON.
        /// </summary>
        public delegate void ResponseDelegate(bool isSuccess, bool isCachedData, string response);

        /// <summary>
        /// One client is shared by every call in the class. A request that runs past the 30-second
        /// timeout ends in a TaskCanceledException, which Send catches and turns into a user-facing
        /// message.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Endpoints that take a userId still receive one before anyone has logged in: with no
        /// current account the value is the string "0".
        /// </summary>
        static string CurrentUserId
        {
            get { return DataManager.CurrentUserAccount == null ? "0" : DataManager.CurrentUserAccount.UserAccountId.ToString(); }
        }

        /// <summary>
        /// A GET carries no body, so json is null here and Send adds no content.
        /// </summary>
        static void Get(string path, ResponseDelegate callback)
        {
            Send(HttpMethod.Get, path, null, callback);
        }

        /// <summary>
        /// The json argument is sent as-is, so callers must pass text that is already serialized.
        /// </summary>
        static void Post(string path, string json, ResponseDelegate callback)
        {
            Send(HttpMethod.Post, path, json, callback);
        }

        /// <summary>
        /// Because the method is async void, every public method returns before the request
        /// finishes, and callers learn the outcome only through the callback. Exceptions outside
        /// the filter list below are not caught here, and the callback is not invoked for them.
        /// </summary>
        static async void Send(HttpMethod method, string path, string json, ResponseDelegate callback)
        {
            // Stays false on the exception path, so any caught failure reaches the callback as
            // unsuccessful.
            bool isSuccess = false;
            string response;
            try
            {
                // TrimEnd('/') lets the stored address be set with or without a trailing slash:
                // "base/api/" and "base/api" both give "base/api/Risks/5". A malformed address
                // surfaces as a UriFormatException, which the catch below handles.
                var request = new HttpRequestMessage(method, Settings.WebServiceAddress.TrimEnd('/') + "/" + path);
                // The language header is added to each request rather than to the shared client,
                // so a change of locale applies from the next call on.
                request.Headers.AcceptLanguage.Add(new StringWithQualityHeaderValue(AppUtils.GetLocale()));
                // Only Post supplies json, so only POST requests carry a UTF-8 JSON body.
                if (json != null)
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                // The response is disposed once its body has been read and the status classified.
                using (var answer = await client.SendAsync(request))
                {
                    // The body is read before the status is checked, so on success the callback
                    // gets the server's raw JSON text.
                    response = await answer.Content.ReadAsStringAsync();
                    isSuccess = answer.IsSuccessStatusCode;
                    // On a 404 the body is replaced by wrong_endpoint, and on any other
                    // non-success status by generic_server_down. In both cases the server's own
                    // error body is dropped.
                    if (answer.StatusCode == HttpStatusCode.NotFound)
                        response = AppResources.wrong_endpoint;
                    else if (!isSuccess)
                        response = AppResources.generic_server_down;
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is UriFormatException || e is InvalidOperationException)
            {
                // Only a refused connection, found as the innermost exception, is reported as
                // generic_server_down. Every other caught failure, including a timeout or an
                // invalid address, is reported as no_internet.
                response = e.GetBaseException() is SocketException socket && socket.SocketErrorCode == SocketError.ConnectionRefused
                    ? AppResources.generic_server_down
                    : AppResources.no_internet;
            }
            // Both the success and the caught-failure paths end here, so the callback always runs
            // on the UI thread and may touch views directly.
            Device.BeginInvokeOnMainThread(() => callback(isSuccess, false, response));
        }

        /// <summary>
        /// Takes alternating name and value arguments. A pair whose value is null is left out
        /// entirely, which is how optional parameters disappear from the URL. For example,
        /// Query("categoryId", null, "levelInstanceId", 7) gives "?levelInstanceId=7", and when
        /// every value is null the result is "". Values are escaped but names are appended as
        /// given.
        /// </summary>
        static string Query(params object[] pairs)
        {
            var query = new StringBuilder();
            // With an odd number of arguments, the last name has no value and pairs[i + 1] throws
            // IndexOutOfRangeException.
            for (int i = 0; i < pairs.Length; i += 2)
            {
                if (pairs[i + 1] == null)
                    continue;
                // The separator depends on what has been written so far, not on i. That way the
                // first pair kept gets "?" even when earlier pairs were skipped.
                query.Append(query.Length == 0 ? "?" : "&");
                query.Append(pairs[i]).Append('=').Append(Uri.EscapeDataString(pairs[i + 1].ToString()));
            }
            return query.ToString();
        }

        #region Account
        public static void getLoginInformation(string username, string password, ResponseDelegate callback)
        {
            // The credentials travel in the POST body as JSON rather than in the query string.
            Post("Account/Login", AppUtils.toJson(new { UserName = username, Password = password }), callback);
        }

        public static void UserHasPrev(string userAccountId, string objectCode, string elementCode, ResponseDelegate callback)
        {
            // The user id here comes from the caller, not from CurrentUserId, so a check can run
            // for an account that is not the current one.
            Get("Account/HasPrev" + Query("userId", userAccountId, "objectCode", objectCode, "elementCode", elementCode), callback);
        }

        public static void GetWorkActions(ResponseDelegate callback)
        {
            Get("WorkActions" + Query("userId", CurrentUserId), callback);
        }

        public static void GetAllSystemNotificationTypesWithCount(ResponseDelegate callback)
        {
            Get("SystemNotifications/Counts" + Query("userId", CurrentUserId), callback);
        }

        public static void GetSystemNotifications(AlertTypeEnum alertType, ResponseDelegate callback)
        {
            // The enum is sent as its numeric value, not its name.
            Get("SystemNotifications" + Query("userId", CurrentUserId, "alertType", (int)alertType), callback);
        }
        #endregion

        #region Discussion boards
        public static void GetDBoardNotification(ResponseDelegate callback)
        {
            Get("DiscussionBoards/Notifications" + Query("userId", CurrentUserId), callback);
        }

        public static void getAllDiscussionBoardMembers(ResponseDelegate callback)
        {
            Get("Users", callback);
        }

        public static void getRelatedUserAccounts(int riskId, ResponseDelegate callback)
        {
            Get("Risks/" + riskId + "/RelatedUsers", callback);
        }

        public static void getDiscussionBoardStatuses(ResponseDelegate callback)
        {
            Get("DiscussionBoards/Statuses", callback);
        }

        public static void getDiscussionBoardTypes(ResponseDelegate callback)
        {
            Get("DiscussionBoards/Types", callback);
        }

        public static void getDiscussionBoard(int discussionBoardId, ResponseDelegate callback)
        {
            // The board id goes into the path and the user id into the query. For example, board
            // 12 with no one logged in gives "DiscussionBoards/12?userId=0".
            Get("DiscussionBoards/" + discussionBoardId + Query("userId", CurrentUserId), callback);
        }

        public static void postDiscussionBoard(string json, ResponseDelegate callback)
        {
            Post("DiscussionBoards", json, callback);
        }

        public static void postConclusion(string json, ResponseDelegate callback)
        {
            Post("DiscussionBoards/Conclusion", json, callback);
        }

        public static void getSearchDiscussionBoardResultsByPost(string riskId, string financialEntityTypeId, string searchText, bool unreadOnly, bool isNewSearch, int pageSize, int pageIndex, ResponseDelegate callback)
        {
            // The filters go in a POST body instead of a query. UserAccountId is the string form
            // of CurrentUserId, so it serializes as a JSON string, like RiskId and
            // FinancialEntityTypeId.
            Post("DiscussionBoards/Search", AppUtils.toJson(new
            {
                RiskId = riskId,
                FinancialEntityTypeId = financialEntityTypeId,
                SearchText = searchText,
                UnreadOnly = unreadOnly,
                IsNewSearch = isNewSearch,
                PageSize = pageSize,
                PageIndex = pageIndex,
                UserAccountId = CurrentUserId
            }), callback);
        }

        public static void getParticipantsFor(int discussionBoardId, string fromDate, string toDate, ResponseDelegate callback)
        {
            // Either date may be null, and that bound is then omitted. For example, board 12 with
            // both dates null and user 5 gives "DiscussionBoards/12/Comments?userId=5".
            Get("DiscussionBoards/" + discussionBoardId + "/Comments" + Query("userId", CurrentUserId, "from", fromDate, "to", toDate), callback);
        }

        public static void postParticipant(string json, ResponseDelegate callback)
        {
            Post("DiscussionBoards/Comments", json, callback);
        }
        #endregion

        #region Risks
        public static void getSectors(ResponseDelegate callback)
        {
            Get("Sectors", callback);
        }

        public static void getDepartments(int sectorId, ResponseDelegate callback)
        {
            Get("Sectors/" + sectorId + "/Departments", callback);
        }

        public static void getRiskApprovalTypes(ResponseDelegate callback)
        {
            Get("RiskApprovals/Types", callback);
        }

        public static void GetRiskApprovalFilterPrev(ResponseDelegate callback)
        {
            Get("RiskApprovals/Filters" + Query("userId", CurrentUserId), callback);
        }

        public static void getRiskApprovalList(ERiskApprovalRequestListSearch search, ResponseDelegate callback)
        {
            Post("RiskApprovals/Search", AppUtils.toJson(search), callback);
        }

        public static void approveRiskRequest(ERiskRequestApprovalRemarks remarks, ResponseDelegate callback)
        {
            Post("RiskApprovals/Approve", AppUtils.toJson(remarks), callback);
        }

        public static void rejectRiskRequest(ERiskRequestApprovalRemarks remarks, ResponseDelegate callback)
        {
            Post("RiskApprovals/Reject", AppUtils.toJson(remarks), callback);
        }

        public static void getRiskDetails(int riskId, ResponseDelegate callback)
        {
            Get("Risks/" + riskId, callback);
        }

        public static void getRiskList(RiskReportsSearchParam param, ResponseDelegate callback)
        {
            Post("Risks/Search", AppUtils.toJson(param), callback);
        }
        #endregion

        #region Risk dashboards
        /// <summary>
        /// All nine risk dashboard methods below share this helper: they POST the same serialized
        /// search parameters and differ only in the last path segment.
        /// </summary>
        static void RiskDashboard(string name, RiskReportsSearchParam param, ResponseDelegate callback)
        {
            Post("RiskDashboards/" + name, AppUtils.toJson(param), callback);
        }

        public static void getRiskPerProjectDashboard(RiskReportsSearchParam param, ResponseDelegate callback)
        {
            RiskDashboard("PerProject", param, callback);
        }

        public static void getRiskPerPriorityDashboard(RiskReportsSearchParam param, ResponseDelegate callback)
        {
            RiskDashboard("PerPriority", param, callback);
        }

        public static void getRiskPerStatusDashboard(RiskReportsSearchParam param, ResponseDelegate callback)
        {
            RiskDashboard("PerStatus", param, callback);
        }

        public static void getRiskPerSectorDashboard(RiskReportsSearchParam param, ResponseDelegate callback)
        {
            RiskDashboard("PerSector", param, callback);
        }

        public static void getRiskPerGoalDashboard(RiskReportsSearchParam param, ResponseDelegate callback)
        {
            RiskDashboard("PerGoal", param, callback);
        }

        public static void getRiskPerCategoryDashboard(RiskReportsSearchParam param, ResponseDelegate callback)
        {
            RiskDashboard("PerCategory", param, callback);
        }

        public static void getRiskPerRiskScoreDashboard(RiskReportsSearchParam param, ResponseDelegate callback)
        {
            RiskDashboard("PerRiskScore", param, callback);
        }

        public static void getTotalRiskManagementEfficiency(RiskReportsSearchParam param, ResponseDelegate callback)
        {
            RiskDashboard("Efficiency", param, callback);
        }

        public static void getTotalRiskManagementCommitmentDashboard(RiskReportsSearchParam param, ResponseDelegate callback)
        {
            RiskDashboard("Commitment", param, callback);
        }
        #endregion

        #region Strategic planning
        public static void GetStrategicPlanDetails(int planYear, ResponseDelegate callback)
        {
            Get("StrategicPlans" + Query("year", planYear), callback);
        }

        public static void GetStrategicLevelInstanceDetails(int strategicPlanId, int? parentLevelInstanceId, ResponseDelegate callback)
        {
            // A null parent id drops the parameter, so plan 3 gives
            // "StrategicPlans/3/LevelInstances". With parent 9 it gives
            // "StrategicPlans/3/LevelInstances?parentId=9".
            Get("StrategicPlans/" + strategicPlanId + "/LevelInstances" + Query("parentId", parentLevelInstanceId), callback);
        }

        public static void GetStrategicGoalCategoryDetails(int strategicPlanId, ResponseDelegate callback)
        {
            Get("StrategicPlans/" + strategicPlanId + "/Categories", callback);
        }

        public static void GetStrategicGoalsDetails(int strategicPlanId, int? goalCategoryId, int? levelInstanceId, ResponseDelegate callback)
        {
            // Each filter is independent: passing only levelInstanceId 4 for plan 3 gives
            // "StrategicPlans/3/Goals?levelInstanceId=4".
            Get("StrategicPlans/" + strategicPlanId + "/Goals" + Query("categoryId", goalCategoryId, "levelInstanceId", levelInstanceId), callback);
        }

        public static void GetStrategicProjectDetails(int goalId, ResponseDelegate callback)
        {
            Get("Goals/" + goalId + "/Projects", callback);
        }

        public static void GetStrategicPlanDashboard360(int strategicPlanId, ResponseDelegate callback)
        {
            Get("Dashboard360/Plan/" + strategicPlanId, callback);
        }

        public static void GetSWOTSecondLastLevelInstanceDashboard360(int levelInstanceId, ResponseDelegate callback)
        {
            Get("Dashboard360/Theme/" + levelInstanceId, callback);
        }

        public static void GetSWOTLastLevelInstanceDashboard360(int levelInstanceId, ResponseDelegate callback)
        {
            Get("Dashboard360/Aim/" + levelInstanceId, callback);
        }

        public static void GetStrategicGoalCategoryDashboard360(int goalCategoryId, int strategicPlanId, ResponseDelegate callback)
        {
            // The category id goes into the path, while the plan id is sent as the planId query
            // parameter.
            Get("Dashboard360/Category/" + goalCategoryId + Query("planId", strategicPlanId), callback);
        }

        public static void GetStrategicGoalDashboard360(int goalId, ResponseDelegate callback)
        {
            Get("Dashboard360/Goal/" + goalId, callback);
        }

        public static void GetStrategicProjectDashboard360(int projectId, ResponseDelegate callback)
        {
            Get("Dashboard360/Project/" + projectId, callback);
        }

        /// <summary>
        /// The level and chart names go into the path unescaped, and the year is always present
        /// because an int is never null. For example, GetGoalKPIScoreDashboard(2023) requests
        /// "PlanDashboards/Goals/KPIScore?year=2023".
        /// </summary>
        static void PlanDashboard(string level, string chart, int year, ResponseDelegate callback)
        {
            Get("PlanDashboards/" + level + "/" + chart + Query("year", year), callback);
        }

        /// <summary>
        /// The sixteen one-line methods below cover every pairing of the four levels (Themes, Aims,
        /// Categories, Goals) with the four charts (SPI, Budget, RiskScore, KPIScore).
        /// </summary>
        public static void GetSecondLevelSPIDashboard(int year, ResponseDelegate callback) { PlanDashboard("Themes", "SPI", year, callback); }
        public static void GetSecondLevelBudgetDashboard(int year, ResponseDelegate callback) { PlanDashboard("Themes", "Budget", year, callback); }
        public static void GetSecondLevelRiskScoreDashboard(int year, ResponseDelegate callback) { PlanDashboard("Themes", "RiskScore", year, callback); }
        public static void GetSecondLevelKPIScoreDashboard(int year, ResponseDelegate callback) { PlanDashboard("Themes", "KPIScore", year, callback); }
        public static void GetLastLevelSPIDashboard(int year, ResponseDelegate callback) { PlanDashboard("Aims", "SPI", year, callback); }
        public static void GetLastLevelBudgetDashboard(int year, ResponseDelegate callback) { PlanDashboard("Aims", "Budget", year, callback); }
        public static void GetLastLevelRiskScoreDashboard(int year, ResponseDelegate callback) { PlanDashboard("Aims", "RiskScore", year, callback); }
        public static void GetLastLevelKPIScoreDashboard(int year, ResponseDelegate callback) { PlanDashboard("Aims", "KPIScore", year, callback); }
        public static void GetGoalCategorySPIDashboard(int year, ResponseDelegate callback) { PlanDashboard("Categories", "SPI", year, callback); }
        public static void GetGoalCategoryBudgetDashboard(int year, ResponseDelegate callback) { PlanDashboard("Categories", "Budget", year, callback); }
        public static void GetGoalCategoryRiskScoreDashboard(int year, ResponseDelegate callback) { PlanDashboard("Categories", "RiskScore", year, callback); }
        public static void GetGoalCategoryKPIScoreDashboard(int year, ResponseDelegate callback) { PlanDashboard("Categories", "KPIScore", year, callback); }
        public static void GetGoalSPIDashboard(int year, ResponseDelegate callback) { PlanDashboard("Goals", "SPI", year, callback); }
        public static void GetGoalBudgetDashboard(int year, ResponseDelegate callback) { PlanDashboard("Goals", "Budget", year, callback); }
        public static void GetGoalRiskScoreDashboard(int year, ResponseDelegate callback) { PlanDashboard("Goals", "RiskScore", year, callback); }
        public static void GetGoalKPIScoreDashboard(int year, ResponseDelegate callback) { PlanDashboard("Goals", "KPIScore", year, callback); }

        public static void GetKPIDetails(int kpiId, ResponseDelegate callback)
        {
            Get("KPIs/" + kpiId, callback);
        }

        public static void GetKPIReadingDashboardResult(int kpiId, string fromDate, string toDate, int aggregationMethodId, int calculationFrequencyTypeId, ResponseDelegate callback)
        {
            // The two id arguments are ints and so are always sent, whereas either date may be
            // null and is then omitted. For example, KPI 8 with no dates, method 1 and frequency 2
            // gives "KPIs/8/Readings?aggregationMethodId=1&frequencyTypeId=2".
            Get("KPIs/" + kpiId + "/Readings" + Query("from", fromDate, "to", toDate, "aggregationMethodId", aggregationMethodId, "frequencyTypeId", calculationFrequencyTypeId), callback);
        }
        #endregion
    }
}
