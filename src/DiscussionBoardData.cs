/*
 * Plain data types for discussion boards: a member entry built from a user account, the board with
 * its settings and counts, a conclusion payload, and a search result that holds a board list
 * alongside a separate total count.
 */
using System.Collections.Generic;
using calronor;

namespace calronor
{
	class DiscussionBoardMember{
		public int ID { get; set; }
		public string Name { get; set;}
		public bool IsActive { get; set;}

		/// <summary>
		/// Name joins first and last name with one space, and C# concatenation treats a null part
		/// as empty. IsActive always starts false.
		/// </summary>
		public DiscussionBoardMember (UserAccount account)
		{
			ID = account.UserAccountId;
			IsActive = false;
			Name = account.FirstName + " " + account.LastName;
		}
	}

	public class DiscussionBoard
	{
		public int DiscussionBoardId { get; set; }
		public int CreatedBy { get; set; }
		public string Subject { get; set; }
		public string Description { get; set; }
		public string TargetDate { get; set; }
		public string ConclusionText { get; set; }
		public string CreationDate { get; set; }
		public bool IsPublic { get; set; }
		public int? EntityRecordId { get; set; }
		public int FinancialEntityTypeId { get; set; }
		public int? UnreadNotifications { get; set; }
		public int? ParticipantCount { get; set; }
		public bool HasCustomTeam { get; set; }
		public int[] CustomMemberUserAccountIds { get; set; }
		public DiscussionBoardStatusEnum Status { get; set; }

		/// <summary>
		/// A new board always starts OPEN. HasCustomTeam is set to the opposite of isPublic, so a
		/// private board is marked as having a custom team. Fields not set here keep their
		/// defaults: the ids are 0 and the nullable counts and member ids are null.
		/// </summary>
		public DiscussionBoard (int createdBy, string targetDate, string subject, string description, bool isPublic)
		{
			Status = DiscussionBoardStatusEnum.OPEN;
			CreatedBy = createdBy;
			TargetDate = targetDate;
			Subject = subject;
			Description = description;
			IsPublic = isPublic;
			HasCustomTeam = !isPublic;
		}
	}

	public class EDiscussionBoardConclusionContainer
	{
		public int DiscussionBoardId { get; set; }
		public string ResultSummary { get; set; }
		public int UserAccountId { get; set; }
	}


	public class EDiscussionBoardSeachResultContainer{
		public List<DiscussionBoard> Result { get; set; }
		public int TotalRecordsCount { get; set; }
	}
}
