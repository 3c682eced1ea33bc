/*
 * Entity kinds numbered 1 to 6, from Task through Risk, so zero matches none.
 */
namespace calronor
{
    public enum FinancialEntityTypesEnum
    {
        Task = 1,
        Sector = 2,
        Project = 3,
        Plan = 4,
        Goal = 5,
        Risk = 6
    }
}
