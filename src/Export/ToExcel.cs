using Maticsoft.DBUtility;

namespace Export
{
    class ToExcel
    {
        public ToExcel()
        {
        }
    }
}
