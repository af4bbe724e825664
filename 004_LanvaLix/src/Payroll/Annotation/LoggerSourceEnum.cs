/*
 * Logger source codes with explicit values, Direct at 0 being the default.
 */
namespace LanvaLix.Payroll.Annotation
{
    public enum LoggerSourceEnum
    {
        Direct = 0,
        SGF = 1,
        Bova = 2,
        Asylaogic = 3
    }
}
