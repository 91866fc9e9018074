using Maticsoft.DBUtility;

namespace Export
{
    class ToWord
    {
        public ToWord()
        {
        }
    }
}
