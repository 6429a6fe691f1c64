/*
 * Declares an empty internal class with only a public parameterless constructor.
 */
namespace vc.cppcli.modopts
{
    internal class ThisPointer
    {
        public ThisPointer()
        {
        }
    }
}
