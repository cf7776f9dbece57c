namespace RedBlueGames.LiteFSM
{
  using System;

  /// <summary>
  /// Interface for a class that can instantiate all the states for a specialized State Machine
  /// </summary>
  public interface IStateReflector<T>
      where T : struct, IConvertible, IComparable, IFormattable
  {
    /// <summary>
    /// Returns the states as an array of State&lt;T&gt;.
    /// </summary>
    State<T>[] GetStates();
  }
}
