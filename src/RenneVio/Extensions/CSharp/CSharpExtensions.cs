/*
 * Picks a random element. Unity's int Random.Range excludes its upper bound, so every index can
 * come up.
 */
namespace RenneVio.Extensions.CSharp
{
    public static class ArrayExtensions
    {
        public static T GetRandom<T>(this T[] array)
        {
            return array[UnityEngine.Random.Range(0, array.Length)];
        }
    }
}
