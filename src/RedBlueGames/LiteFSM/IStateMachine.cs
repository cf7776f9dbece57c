/*
 * Changes state by the ID of an enum-like struct type; Update takes elapsed time.
 */
namespace RedBlueGames.LiteFSM
{
  using System;

  public interface IStateMachine<T> where T : struct, IConvertible, IComparable, IFormattable
  {
    void ChangeState(T desiredStateID);

    void Update(float deltaTime);
  }
}
