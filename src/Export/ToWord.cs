
/*
 * Declares an empty ToWord class with only a parameterless constructor.
 */
namespace Export
{
    class ToWord
    {
        public ToWord()
        {
        }
    }
}
