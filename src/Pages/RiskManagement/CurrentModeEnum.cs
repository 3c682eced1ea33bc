/*
 * Four risk management views, covering strategic or sector risks and their project risks,
 * implicitly numbered 0 to 3.
 */
namespace calronor.Pages.RiskManagement
{
    public enum CurrentModeEnum
    {
        STRATEGIC_RISKS, SECTORS_RISKS, STRATEGIC_PROJECTS_RISKS, SECTORS_PROJECTS_RISKS
    }
}
