/// <summary>
/// What the climber is doing; Character.Update and LevelManager branch on it.
/// </summary>
public enum State {
	Idle,
	Charge,
	Hit,
	Fly,
	Dead,
	CaveTransition,
	Won
}
