namespace RedBlueGames.LiteFSM
{
  using System;
  
  /// <summary>
  /// An interface for states to be used in an FSM
  /// </summary>
  public interface IState<T> where T : struct, IConvertible, IComparable, IFormattable
  {
    /// <summary>
    /// The constraints on T (struct, IConvertible, IComparable, IFormattable) are all met by enums.
    /// </summary>
    T ID { get; }

    void Enter();

    void Exit();

    void Update(float deltaTime);
  }
}
