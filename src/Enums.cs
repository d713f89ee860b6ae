/// <summary>
/// Game modes chosen at start, and the four arrow directions used in patterns.
/// </summary>
public enum GameType { single = 1, two };
public enum Direction { Up, Right, Down, Left };
