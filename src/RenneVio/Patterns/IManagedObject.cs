/*
 * Pairs a PreInit call with a Release call for managed objects.
 */
namespace RenneVio.Patterns
{
    public interface IManagedObject
    {
        public void PreInit();
        public void Release();
    }
}
