// Stand-in for Boo.Lang.List<T> (shipped with older Unity): a plain list.
namespace Boo.Lang
{
    public class List<T> : System.Collections.Generic.List<T>
    {
    }
}
