/*
 * Declares a single parameterless Init method for implementers.
 */
namespace frame8.Logic.Core.Interfaces
{
    public interface IInitializable8
    {
        void Init();
    }
}
