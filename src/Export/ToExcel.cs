
/*
 * Declares an empty ToExcel class with only a parameterless constructor.
 */
namespace Export
{
    class ToExcel
    {
        public ToExcel()
        {
        }
    }
}
