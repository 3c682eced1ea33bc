/*
 * Pairs a work-action code with the IDs of its items, and builds a localized message that states
 * how many items there are.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using calronor.Resx;

namespace calronor.Models
{
	public class EHomePageWorkAction
	{
		public string WorkActionCode { get; set; }

		public List<string> WorkActionItemIDs { get; set; }

		/// <summary>
		/// Matches the code against the enum names and puts the ID count into the resource text,
		/// e.g. 3 IDs give that message with 3; any other code yields an empty string.
		/// </summary>
		public string WorkActionText
		{
			get
			{
				if(WorkActionCode == EHomePageWorkActionTypes.RISK_APPROVAL_REQUESTS.ToString())
				{
					return string.Format(RiskResources.RiskApprovalRequestNotifications , WorkActionItemIDs.Count());
				}
				else if (WorkActionCode == EHomePageWorkActionTypes.RISK_TO_BE_CLOSED_IN_NEXT_MONTH.ToString())
				{
					return string.Format(RiskResources.RiskToBeClosedNotifications , WorkActionItemIDs.Count());
				}

				return string.Empty;
			}
		}
	}
}
