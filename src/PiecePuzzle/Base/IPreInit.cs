/*
 * Declares a single parameterless PreInit method for implementers.
 */
namespace PiecePuzzle.Base
{
    public interface IPreInit
    {
        public void PreInit();
    }
}
