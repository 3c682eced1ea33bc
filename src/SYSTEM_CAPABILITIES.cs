/*
 * Capability codes, with READ as 1 and SHOW_ALL as 14 and nothing named in between.
 */
namespace calronor
{
    public enum SYSTEM_CAPABILITIES
    {
        READ = 1,
        SHOW_ALL = 14

    }
}
